// Stand-in of the engine's TextAsset (UnityEngine, old 3.x/4.x API), written from its callers in src/.
namespace UnityEngine
{
	// Made by the host or a test from a string (the engine loads it from the project's assets).
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text) { content = text; }

		public string text { get { return content; } }
	}
}
