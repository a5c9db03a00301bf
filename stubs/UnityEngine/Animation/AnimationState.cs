// Stand-in of the engine's AnimationState and WrapMode (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// One named clip on an Animation. Time is not wrapped: a looping state's time (and
	// normalizedTime) keeps growing, as in the engine; only Once stops, and rewinds, at the end.
	// [Serializable] so that an Instantiate'd Animation gets its own states.
	[Serializable]
	public sealed class AnimationState
	{
		internal Animation animation;
		internal float fadeTarget, fadeSpeed;
		internal bool fading, stopWhenFaded;

		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			this.animation = animation;
			this.clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : animation.wrapMode;
		}

		public float length { get { return clip.length; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// A state is alive while its Animation is.
		public static implicit operator bool(AnimationState s) { return (object)s != null && s.animation; }

		// Mixing transforms only shape the pose, which the stand-in does not compute.
		public void AddMixingTransform(Transform mix) { }

		internal void Stop()
		{
			enabled = false;
			time = 0f;
			fading = false;
		}

		internal void FadeTo(float target, float fadeLength, bool stopAtZero)
		{
			if (fadeLength <= 0f)
			{
				weight = target;
				fading = false;
				if (stopAtZero && target == 0f) Stop();
				return;
			}
			fadeTarget = target;
			fadeSpeed = Mathf.Abs(target - weight) / fadeLength;
			stopWhenFaded = stopAtZero;
			fading = true;
		}

		// Moves the weight toward its fade target, then the time by deltaTime * speed; sends the
		// clip's events whose time it passes (in the sampled clip time) and applies the wrap mode.
		internal void Advance(float dt)
		{
			if (fading)
			{
				weight = Mathf.MoveTowards(weight, fadeTarget, fadeSpeed * dt);
				if (weight == fadeTarget)
				{
					fading = false;
					if (stopWhenFaded && fadeTarget == 0f) { Stop(); return; }
				}
			}
			if (!enabled) return;
			float from = time;
			time += dt * speed;
			WrapMode mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
			float len = length;
			bool ends = mode == WrapMode.Once && (speed > 0f ? time >= len : speed < 0f && time <= 0f);
			if (ends) time = speed > 0f ? len : 0f;
			SendEvents(from, time, mode, len);
			if (ends) Stop();
		}

		void SendEvents(float from, float to, WrapMode mode, float len)
		{
			if (clip.events.Count == 0 || from == to || len <= 0f) return;
			bool forward = to > from;
			float lo = Math.Min(from, to), hi = Math.Max(from, to);
			bool repeats = mode == WrapMode.Loop || mode == WrapMode.PingPong;
			if (!repeats)
			{
				lo = Mathf.Clamp(lo, 0f, len);
				hi = Mathf.Clamp(hi, 0f, len);
			}
			float period = mode == WrapMode.PingPong ? 2f * len : len;
			List<KeyValuePair<float, AnimationEvent>> due = new List<KeyValuePair<float, AnimationEvent>>();
			foreach (AnimationEvent e in clip.events)
			{
				List<float> at = new List<float> { e.time };
				if (mode == WrapMode.PingPong && e.time > 0f && e.time < len) at.Add(period - e.time);
				foreach (float t in at)
				{
					int k0 = repeats ? (int)Math.Floor(lo / period) : 0, k1 = repeats ? (int)Math.Floor(hi / period) : 0;
					for (int k = k0; k <= k1; k++)
					{
						float abs = k * period + t;
						// The passed interval is (from, to] going forward, [to, from) going back;
						// a state starting at 0 also passes an event at 0.
						bool passed = forward ? (abs > lo || (abs == 0f && lo == 0f)) && abs <= hi : abs >= lo && abs < hi;
						if (passed) due.Add(new KeyValuePair<float, AnimationEvent>(abs, e));
					}
				}
			}
			due.Sort((a, b) => forward ? a.Key.CompareTo(b.Key) : b.Key.CompareTo(a.Key));
			foreach (KeyValuePair<float, AnimationEvent> d in due)
			{
				AnimationEvent e = d.Value;
				if (!animation) return;
				Messages.Send(animation.gameObject, e.functionName, e.objectReferenceParameter, e.objectReferenceParameter != null, e.messageOptions);
			}
		}
	}
}
