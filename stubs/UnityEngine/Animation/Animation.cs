// Stand-in of the engine's Animation and PlayMode (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	// Named states over clips. No pose is computed: Play, CrossFade, Blend and Stop drive the
	// states' enabled flags and weights, and EngineUpdate advances them once a frame.
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		WrapMode defaultWrapMode = WrapMode.Default;
		public bool playAutomatically = true;
		[NonSerialized] bool autoPlayChecked;

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }

		// The default clip; setting it adds a state for it (named as the clip) when there is none.
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && !states.Exists(s => s.clip == value)) AddClip(value, value.name);
			}
		}

		// Setting the Animation's wrap mode sets it on every state, as the engine does.
		public WrapMode wrapMode
		{
			get { return defaultWrapMode; }
			set { defaultWrapMode = value; foreach (AnimationState s in states) s.wrapMode = value; }
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		// A clip added under a name in use replaces that state.
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(this, clip, newName));
		}

		public bool Play()
		{
			AnimationState state = defaultClip != null ? states.Find(s => s.clip == defaultClip) : null;
			return state != null && Play(state.name);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null) return false;
			foreach (AnimationState s in Others(state, mode)) s.Stop();
			state.enabled = true;
			state.weight = 1f;
			state.fading = false;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null) return;
			if (fadeLength <= 0f) { Play(animation, mode); return; }
			foreach (AnimationState s in Others(state, mode))
				if (s.enabled) s.FadeTo(0f, fadeLength, true);
			if (!state.enabled) { state.enabled = true; state.weight = 0f; }
			state.FadeTo(1f, fadeLength, false);
		}

		// Fades one state's weight; the other states are left as they are.
		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = Find(animation);
			if (state == null) return;
			if (!state.enabled && targetWeight > 0f) { state.enabled = true; state.weight = 0f; }
			state.FadeTo(targetWeight, fadeLength, false);
		}

		// Stopping rewinds.
		public void Stop() { autoPlayChecked = true; foreach (AnimationState s in states) s.Stop(); }
		public void Stop(string name) { autoPlayChecked = true; AnimationState s = this[name]; if (s != null) s.Stop(); }

		// Finds the state to play; a script's first call also settles playAutomatically (the engine
		// would have started the default clip before).
		AnimationState Find(string name)
		{
			autoPlayChecked = true;
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}

		List<AnimationState> Others(AnimationState state, PlayMode mode)
		{
			return states.FindAll(s => s != state && (mode == PlayMode.StopAll || s.layer == state.layer));
		}

		// Once a frame: the default clip starts when playAutomatically is set (at the first update,
		// since the stand-in's scenes are built by code after AddComponent), then every state advances.
		internal override void EngineUpdate()
		{
			if (!enabled) return;
			if (!autoPlayChecked)
			{
				autoPlayChecked = true;
				if (playAutomatically && defaultClip != null) Play();
			}
			foreach (AnimationState s in states.ToArray()) s.Advance(Time.deltaTime);
		}
	}
}
