// Stand-in of the engine's AudioClip (UnityEngine, old 3.x/4.x API), written from its callers in src/.
namespace UnityEngine
{
	// Only a name (from Object) and a length: no samples are kept and no sound is made.
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public float length { get; private set; }

		// The engine's way to make a clip in code (the stand-in has no audio assets): the length
		// is lengthSamples / frequency seconds.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}
}
