// Stand-in of the engine's AudioSource and AudioListener (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;

namespace UnityEngine
{
	// Keeps the play state and time of a clip; no sound is made. A source stops by itself when a
	// non-looping clip's length has elapsed (time advances by deltaTime * pitch).
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float rolloffFactor = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] float position;
		[NonSerialized] bool awakeChecked;

		// A disabled source or one on an inactive object is not playing.
		public bool isPlaying { get { return playing && enabled && gameObject.activeInHierarchy; } }
		public float time { get { return position; } set { position = value; } }

		// Plays the clip from its start (a source without a clip stays silent).
		public void Play()
		{
			playing = clip != null;
			position = 0f;
			awakeChecked = true;
		}
		public void Stop()
		{
			playing = false;
			position = 0f;
			awakeChecked = true;
		}

		// Once a frame: playOnAwake starts the clip at the first update (the stand-in's scenes set
		// the clip after AddComponent), then the time advances; the end stops or wraps it.
		internal override void EngineUpdate()
		{
			if (!enabled) { playing = false; return; }
			if (!awakeChecked)
			{
				awakeChecked = true;
				if (playOnAwake && clip != null && !playing) Play();
			}
			if (!playing) return;
			if (clip == null) { Stop(); return; }
			float length = clip.length;
			position += Time.deltaTime * pitch;
			if (position >= 0f && position < length) return;
			if (!loop || length <= 0f) { Stop(); return; }
			position %= length;
			if (position < 0f) position += length;
		}
	}

	public sealed class AudioListener : Behaviour { }
}
