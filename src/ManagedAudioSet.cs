/*
 * An audio set made of sources and a clip, with a desired volume, a settable owning Channel and
 * Inactivate.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ManagedAudioSet {
	List<AudioSource> sources { get; }
	float desiredVolume { get; set; }
	AudioClip clip { get; }
	Channel channel { get; set; }
	void Inactivate();
}
