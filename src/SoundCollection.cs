/*
 * Holds a keyed list of sounds and plays them by key. Start resolves each entry's clipName to a
 * ManagedClip. Play, PlayLooping and StopLooping act on every entry sharing the key, skipping
 * entries with no clip or no looping source. A looping source is kept in the entry's audioSource
 * so a later StopLooping can stop it, and is cleared once stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoundData {
	public string key = "";
	public string clipName = "";
	public ManagedClip clip;
	public AudioSource audioSource;
	
	public bool expand;
	
	public SoundData(string key, string name) {
		this.key = key;
		this.clipName = name;
	}
}

public class SoundCollection : MonoBehaviour {
	public List<SoundData> data;
	
	public int Count { get { return data.Count; } }
	public List<SoundData> Data { get { return data; } }
	public SoundData this[int index] { get { return data[index]; } }
	public SoundData this[string key] { get { return Find(key); } }
	
	public SoundCollection() {
		if (data == null)
			data = new List<SoundData>();
	}
	
	void Start() {
		foreach (SoundData s in data)
			s.clip = ManagedAudio.GetClip(s.clipName);
	}
	
	public void Play(string key) {
		Play(key, null);
	}
	public void Play(string key, GameObject at) {
		SoundData[] sd = FindAll(key);
		foreach (SoundData s in sd) {
			if (s != null && s.clip != null) {
				if (at != null) s.clip.PlayOnce(at);
				else s.clip.PlayOnce();
			}
		}
	}
	
	public void PlayLooping(string key, float fadeInTime) {
		SoundData[] sd = FindAll(key);
		foreach (SoundData s in sd) {
			if (s != null && s.clip != null) {
				s.audioSource = s.clip.PlayLooping();
				// With a positive fadeInTime the source is faded from 0 up to the channel-scaled
				// desiredVolume; with 0 no fade is applied.
				if (fadeInTime > 0)
					s.clip.channel.FadeSingleSource(s.clip, s.audioSource, 0f, Channels.VolumeForClip(s.clip, s.clip.desiredVolume), fadeInTime);
			}
		}
	}
	public void PlayLooping(string key) {
		PlayLooping(key, 0f);
	}
	
	public void StopLooping(string key, bool immediate) {
		SoundData[] sd = FindAll(key);
		foreach (SoundData s in sd) {
			if (s != null && s.audioSource != null) {
				// Immediate stops the sound now; otherwise loop is turned off so the current pass
				// plays to its end. Either way the entry forgets the source, so a second call does
				// nothing.
				if (immediate) {
					s.audioSource.Stop();
				} else {
					s.audioSource.loop = false;
				}
				
				s.audioSource = null;
			}
		}
	}
	public void StopLooping(string key, float fadeOutTime) {
		SoundData[] sd = FindAll(key);
		foreach (SoundData s in sd) {
			if (s != null && s.audioSource != null) {
				// Each matched source fades in its own coroutine, so fades on several entries run
				// side by side.
				StartCoroutine(FadeAndStop(s, fadeOutTime));
			}
		}
	}
	/// <summary>
	/// Fades from the channel-scaled desiredVolume to zero, not from the current volume.
	/// </summary>
	private IEnumerator FadeAndStop(SoundData s, float fadeTime) {
		AudioSource src = s.audioSource;
		yield return s.clip.channel.FadeSingleSource(s.clip, src, Channels.VolumeForClip(s.clip, s.clip.desiredVolume), 0f, fadeTime);
		// Only the faded source is stopped and forgotten, so a loop PlayLooping started on the key
		// during the fade plays on.
		if (src != null) {
			src.Stop();
		}
		if (s.audioSource == src) s.audioSource = null;
	}
	
	public SoundData Find(string key) {
		// Returns the first entry whose key compares equal, or null when none does; Remove and
		// ChangeKey therefore touch only that first match.
		return data.Find( s => string.Compare(s.key, key) == 0 );
	}
	
	public SoundData[] FindAll(string key) {
		return data.FindAll( s => string.Compare(s.key, key) == 0 ).ToArray();
	}
	
	protected static int CompareSoundData(SoundData a, SoundData b) {
		return string.Compare(a.key, b.key);
	}
	
	public void Sort() {
		data.Sort(CompareSoundData);
	}
	
	public SoundData Add(string key) {
		return Add(key, "");
	}
	/// <summary>
	/// Keeps data sorted by key after each insert; Add(SoundData) and ChangeKey don't re-sort.
	/// </summary>
	public SoundData Add(string key, string clipName) {
		SoundData s;
		data.Add(s = new SoundData(key, clipName));
		Sort();
		
		return s;
	}
	public void Add(SoundData s) {
		data.Add(s);
	}
	
	public SoundData Remove(string key) {
		var s = this[key];
		if (s != null)
			data.Remove(s);
		
		return s;
	}
	public void ChangeKey(string key, string newKey) {
		if (string.Compare(key, newKey) == 0) return;
		
		var s = this[key];
		if (s != null) s.key = newKey;
	}
	
	public void Clear() {
		data.Clear();
	}
}
