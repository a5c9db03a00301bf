/*
 * An audio channel holding ManagedAudioSet entries under a master volume, updating all of them or
 * one, and fading a single AudioSource through a returned Coroutine.
 */
using UnityEngine;

public interface Channel {
	float masterVolume {
		get;
		set;
	}
	
	string name {
		get;
	}
	
	void Add(ManagedAudioSet clip);
	
	void Remove(ManagedAudioSet clip);
	
	void Update();
	
	void Update(ManagedAudioSet clip);
	
	Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration);
	
	Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration);
}
