// Stand-in of the engine's AnimationClip and AnimationEvent (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
	// A clip has no curves here: only its name (from Object), length, wrap mode and events.
	// The engine reads length from the clip's asset; the stand-in has no assets, so the host side
	// (tests, the example) gives a clip its length by setting it.
	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public float length { get; set; }
		public WrapMode wrapMode = WrapMode.Default;

		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
	}
}
