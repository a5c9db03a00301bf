using UnityEngine;
using System.Collections;		// Non generic IEnumerator

using System.Collections.Generic;	//  ...Generic variant.

/* 
 * ManagedClip.cs defines an object container for handling playing 
 * audio files. This offers a bunch of easy ways to just make sounds 
 * happen via ManagedClip.CreateClip(<sound>).PlayOnce(), while allowing us 
 * to maintain references to currently playing sound to be looped or killed 
 * off on demand.
 * 
 *
 * Additionally, we can set concurrency limits on the clips to maintain some
 * semblance of sanity in-game.
 * 
 * Lastly, one can specify a minimum distance when playing sounds, to prevent
 * very far away sounds from being created.
 * 
 * 
 * This uses Coroutines.
 */

/// <summary>
/// A container for a particular audio file, allowing it to clean itself 
/// up properly. You cannot instantiate this
/// class normally, use CreateClip to create an object of this class.
/// 
/// Protip: If you want to play a sound at regular intervals, just create
/// something in code that does this with a yield statement, run with
/// Coroutines.Run.
/// </summary>
public class ManagedClip : ManagedAudioSet,  EnableCallbacks {
	/// <summary>
	/// The audio listener object shared by all clips. Managed
	/// internally.
	/// </summary>
	static AudioListener listener;
	
	/// <summary>
	/// Our cached transform, for performance.
	/// </summary>
	static Transform listenerTransform;

    /// <summary>
    /// All of our clips are stored here, so we just create/free if need be
    /// </summary>
    static System.Collections.Hashtable _clips;
	
	/// <summary>
	/// How far the clip may be from the listener to actually play. If set 
	/// to a negative value, no distance checking is done.
	/// </summary>
	public float minimumDistance;
	
	/// <summary>
	/// The rolloff factor to use on any sources we create.
	/// </summary>
	public static float defaultRolloff = 0.1f;

    /// <summary>
    /// Minimum distance for the clip. This is the distance at which 
    /// attenuation will start happening. -1 means use the default AudioSource
    /// minimum distance (which is probably wrong for your needs, so you'll
    /// want to mess with this).
    /// </summary>
    public static float defaultMinimumDistance = -1;
	
	/// <summary>
	/// The _sources attached to this clip.
	/// </summary>
	List<AudioSource> _sources;
	
	/// <summary>
	/// The rolloff factor for this particular object.
	/// </summary>
	float rolloff = 0.1f;
	
	/// <summary>
	/// The actual mixer channel we're on, whether it's existing as a 
	/// physically connected mixer channel or just a dummy object (if not).
	/// </summary>
	Channel _channel;
	
	/// <summary>
	/// An internal volume controller.
	/// </summary>
	float volume = 1.0f;
	
	/// <summary>
	/// The desired pitch for all sources created of this clip type.
	/// </summary>
	float pitch = 1.0f;
	
	/// <summary>
	/// The audio clip this object houses.
	/// </summary>
	AudioClip _clip;
	
	/// <summary>
	/// The concurrency limit for this clip. -1 is unlimited, 0 is silent,
	/// and anything up from there is the concurrent play limit.
	/// </summary>
	int _limit = -1;
	
	/// <summary>
	/// Shared enabler object, for OnEnable/OnDisable callbacks.
	/// </summary>
	static Enabler _enabler;

    /// <summary>
    /// Creates a new ManagedClip object. Don't use this,
    /// use CreateClip instead.
    /// </summary>
    private ManagedClip() {}
	
	/// <summary>
	/// Creates a new ManagedClip object. This will create a new audio source 
	/// set the referenced AudioClip to its associated value.
	/// 
	/// This is generally only used internally; please only use CreateClip.
	/// </summary>
	private ManagedClip(AudioClip c, float vol, float pit) {
		// Only the first CreateClip call for an AudioClip reaches this constructor, so its vol and
		// pit become the defaults for every later caller of that clip.
		_clip = c;
		volume = vol;
		pitch = pit;
		// The static defaults are copied here. Changing defaultRolloff or defaultMinimumDistance
		// later affects only clips created afterwards.
		rolloff = defaultRolloff;
		minimumDistance = defaultMinimumDistance;
		
		_sources = new List<AudioSource>();
		
		// connect up WakeUp() and so on
		enabler.Add(this);
		
		// register
		Channels.Register(this);
	}
	
	/// <summary>
	/// Accessor for _enabler.
	/// </summary>
	static Enabler enabler {
		get {
			// Unity's null check is also true for a destroyed Enabler, so a new "Enabler" object
			// is made on the next access.
			if(_enabler == null) {
				GameObject o = new GameObject("Enabler");
				_enabler = o.AddComponent<Enabler>();
			}
			return _enabler;
		}
	}
	
	/// <summary>
	/// The rolloff factor assigned to the sources for this ManagedClip.
	/// </summary>
	public float rolloffFactor {
		get { return rolloff; }
		set {
			rolloff = value;
		}
	}
	
	/// <summary>
	/// Maximum number of ourselves we're allowed to play. -1 is unlimited,
	/// 0 is silence.
	/// </summary>
	public int concurrencyLimit {
		get { return _limit; }
		set { _limit = value; }
	}
	
	/// <summary>
	/// All sources that are currently being managed by this ManagedClip
	/// object.
	/// </summary>
	public List<AudioSource> sources {
		get { return _sources; }
	}
	
	/// <summary>
	/// The _desired_ volume for all created objects.
	/// </summary>
	public float desiredVolume {
		get { return volume; }
		set {
 			volume = value;
			Channels.Update(this);
		}
	}
	
	/// <summary>
	/// The channel this object is streamed out on, for the mixer.
	/// </summary>
	public Channel channel {
		get { return _channel; }
		set { _channel = value; }
	}
	
	/// <summary>
	/// The audio clip responsible for all PlayOnces and new sources from
	/// this ManagedClip.
	/// </summary>
	public AudioClip clip {
		get { return _clip; }
	}
	
	
	/// <summary>
	/// The source created last for this clip, or null when none is tracked. Sources are shared by
	/// every user of the clip, so with two players of one clip this is the later one's.
	/// </summary>
	public AudioSource source {
		get { return _sources.Count > 0 ? _sources[_sources.Count - 1] : null; }
	}
	
	/// <summary>
	/// Find out whether we're currently playing anything.
	/// </summary>
	public bool isRunning {
		get {
			// False when no sources are tracked, including after OnDisable has cleared the list.
			foreach(AudioSource src in _sources) {
				if(src.isPlaying) {
					return true;
				}
			}
		
			return false;
		}
	}
	

    /// <summary>
    /// Maintain a list of all clips created. 
    /// </summary>
    public static System.Collections.Hashtable allClips {
        get {
            if (_clips == null)
                _clips = new System.Collections.Hashtable();

            return _clips;
        }
    }

    /// <summary>
    /// Create a clip to stream audio out.
    /// </summary>
    public static ManagedClip CreateClip(AudioClip clip) {
        return CreateClip(clip, 1.0f, 1.0f);
    }

    /// <summary>
    /// Create a clip to stream audio out, with a specific volume.
    /// </summary>
    public static ManagedClip CreateClip(AudioClip clip, float vol) {
        return CreateClip(clip, vol, 1.0f);
    }

    /// <summary>
    /// Create a clip to stream audio out, with a specific volume and pitch.
    /// </summary>
    public static ManagedClip CreateClip(AudioClip clip, float vol, float pit) {
        // We do this so we don't play two of the same sound clip for some
        // things, which is just silly.

        if (allClips.ContainsKey(clip)) {
            ManagedClip existing = (ManagedClip)allClips[clip];
            
            // make sure any null references don't throw TMRs off
            existing.CleanSources();

            return existing;
        }

        // okay, we need to make a new one.
        ManagedClip created = new ManagedClip(clip, vol, pit);
        allClips.Add(clip, created);

        return created;
    }



    /// <summary>
    /// Goes through the sources list and removes any null references.
    /// </summary>
    private void CleanSources() {
        // Removal waits for a second loop because changing a List while a foreach walks it throws
        // InvalidOperationException. The !src test is also true for destroyed Unity objects.
        ArrayList toRemove = new ArrayList();

        foreach (AudioSource src in sources) {
            // make sure it is there
            if (!src) {
                toRemove.Add(src);
            }
            
            // don't delete here! We're still searching
        }            

        // now do the same
        foreach (AudioSource src in toRemove) {
            sources.Remove(src);
        }
    }

    /// <summary>
    /// If we're deleted, cleanup our sources.
    /// </summary>
    public void OnEnable() {
        // no-op
    }

    /// <summary>
    /// This only forgets the sources. It neither stops nor destroys them.
    /// </summary>
    public void OnDisable() {
        // cleanup so all references to us are done forever.
        sources.Clear();
    }

	
	/// <summary>
	/// Prepare for a new audiosource to be created.
	/// </summary>
	bool SetupSource() {
		// The count includes looping sources and finished ones not yet cleaned up. With a limit of
		// 2 and two tracked sources, a third request gets null. A limit of 0 always refuses.
		if(_limit >= 0 && sources.Count >= _limit) {
			return false;
		}
		
		// find the audio listener if need be
		if(listener == null || !listener) {
			listener = (AudioListener) GameObject.FindObjectOfType(
				typeof(AudioListener));
			
			// did we find anything?
			if(listener != null) {
				listenerTransform = listener.transform;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Create a new audio source on the fly for this clip.
	/// </summary>
	AudioSource CreateSource(Vector3 where, float volume, float pitch) {
		// setup
		if(!SetupSource()) {
			return null;
		}
		
		// distancing
		if(minimumDistance >= 0) {
			// Despite its name, minimumDistance is an upper bound. With 20, a point 25 units from
			// the listener plays nothing and returns null. A negative value skips the check.
			if(Vector3.Distance(listenerTransform.position,
				where) > minimumDistance) {
				// nope, we can't even do it... check our minimum
				// distance.
				return null;
			}
		}
		
		// Create a new game object for the audio source
		GameObject go = new GameObject("temp_audio");
		// This temporary object only carries the source and is destroyed with it by
		// CleanupObjectAfterPlay.
		go.transform.position = where;
		
		return MakeSourceForObject(go, volume, pitch);
	}
	
	/// <summary>
	/// Create a new audio source attached to a game object.
	/// </summary>
	AudioSource CreateSource(GameObject where, float volume, float pitch) {
		// setup
		if(!SetupSource()) {
			return null;
		}
		
		// set ourselves up as null referencing the listener position...
		// this is used to avoid minimum distance checks later on.
		if(where == null) {
			// With no object given, the source goes on the listener itself and the distance check
			// is skipped.
			if(listener != null) {
				where = listener.gameObject;
			} else {
				// No listener in the scene means nothing can play.
				return null;
			}
		} else {
			// distancing
			if(minimumDistance >= 0) {
				if(Vector3.Distance(listenerTransform.position,
					where.transform.position) > minimumDistance) {
					// nope, we can't even do it... check our minimum
					// distance.
					return null;
				}
			}
		}
		
		return MakeSourceForObject(where, volume, pitch);
	}
	
	/// <summary>
	/// Create our AudioSource from the given game object.
	/// </summary>
	AudioSource MakeSourceForObject(GameObject where, 
		float volume, float pitch) {
	
		// Each play adds another AudioSource component, so one object can carry several at once.
		AudioSource outputSource = (AudioSource) where.AddComponent(typeof(AudioSource));
		
		// set up the volume correctly
		outputSource.volume = Channels.VolumeForClip(this, volume);
		outputSource.pitch = pitch;
		outputSource.rolloffFactor = rolloff;
		outputSource.clip = clip;
		// Playback starts only through the explicit Play() calls in PlayOnce and PlayLooping.
		outputSource.playOnAwake = false;
		
		// Every source is tracked from here until CleanUp and counts toward concurrencyLimit
		// meanwhile.
		sources.Add(outputSource);
		
		return outputSource;
	}
	
	/// <summary>
	/// Tell us to basically free up our sources once it's done. You need not
	/// call this, it's here to simplify the code. Don't use this,
	/// use CleanUp() below instead.
	/// </summary>
	IEnumerator CleanupAfterPlay(AudioSource src) {
		while(true) {
			// Polled until the source stops or is destroyed with its object. Only the component is
			// removed, because the object belongs to the caller or is the listener.
			if(!src || !src.isPlaying) {	
				CleanUp(src);
				
				yield break;
			}
			
			yield return 1;
		}
	}
	
	/// <summary>
	/// CleanupAfterPlay, except we clean up the entire object and not just
	/// the audio source.
	/// </summary>
	IEnumerator CleanupObjectAfterPlay(AudioSource src) {
		while(true) {
			if(!src || !src.isPlaying) {	
				CleanUp(src);
				// Destroy is deferred to the end of the frame, so src.gameObject is still readable
				// after CleanUp has destroyed the component, unless it was already destroyed.
				if(src) GameObject.Destroy(src.gameObject);
				
				yield break;
			}
			
			yield return 1;
		}
	}

    /// <summary>
    /// Same as setting concurrencyLimit. Sources already playing are not stopped.
    /// </summary>
    public void SetLimit(int limit) {
        _limit = limit;
    }

	/// <summary>
	/// Play once, from the position of the listener object.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it'll clean 
	/// itself on its own.
	/// </returns>
	public AudioSource PlayOnce() {
		return PlayOnce(null, volume, pitch);
	}
	
	/// <summary>
	/// Play once, without looking at from where this gameobject is,
	/// and overriding the volume programmatically.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it'll clean 
	/// itself on its own.
	/// </returns>
	public AudioSource PlayOnce(float volume) {
		return PlayOnce(null, volume, pitch);
	}
	
	/// <summary>
	/// Play once, without looking at from where this gameobject is,
	/// and overriding the volume and pitch programmatically.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it'll clean 
	/// itself on its own.
	/// </returns>
	public AudioSource PlayOnce(float volume, float pitch) {
		return PlayOnce(null, volume, pitch);
	}
	
	/// <summary>
	/// Play once, from the given gameobject (set to null to use the 
	/// position of the listener object), and overriding the default volume 
	/// setting.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it 'll clean 
	/// itself on its own.
	/// </returns>
	public AudioSource PlayOnce(GameObject where, float volume) {
		return PlayOnce(where, volume, pitch);
	}
	
	/// <summary>
	/// Play once, from the given game object (sets to null to use the 
	/// position of the listener object).
	/// Look in ManagedClip.cs if you want to see what this macro overloading
	/// does.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it 'll clean 
	/// itself on its own.
	/// </returns>
	public AudioSource PlayOnce(GameObject where) {
		return PlayOnce(where, volume, pitch);
	}
	
	/// <summary>
	/// THE BIG NOISE OF PLAYONCE
	/// Play once, from a particular gameobject, with a particular volume and
	/// pitch.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it 'll clean 
	/// itself on its own.
	/// </returns>
	public AudioSource PlayOnce(GameObject where, float volume, float pitch) {
		// Returns null when the limit is reached, the object is too far away, or no listener
		// exists, so callers must check.
		AudioSource src = CreateSource(where, volume, pitch);
		
		// play it
		if(src != null) {
			src.Play();
			Coroutines.Run(CleanupAfterPlay(src));
		}
		
		return src;
	}
	
	/// <summary>
	/// Play at a specific point in 3d space, instead of attached to a game 
	/// object.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Slay it after it's done, it'll clean 
	/// itself on its own.
	/// </returns>
    public AudioSource PlayOnce(Vector3 pos, float volume) {
        return PlayOnce(pos, volume, pitch );
    }

    public AudioSource PlayOnce(Vector3 pos) {
        return PlayOnce(pos, volume, pitch);
    }

    public AudioSource PlayOnce(Vector3 pos, float volume, float pitch) {
		AudioSource src = CreateSource(pos, volume, pitch);
		
		// play it
		if(src != null) {
			src.Play();
			// Unlike the GameObject overloads, the whole temporary object is destroyed once
			// playback ends.
			Coroutines.Run(CleanupObjectAfterPlay(src));
		}
		
		return src;
	}
	
	/// <summary>
	/// Play looping from the position of the listener object.
	/// </summary>
	/// <returns>
	/// Your created audio source. Kill it with CleanUp(), after you go to
	/// slay it.
	/// </returns>
	public AudioSource PlayLooping() {
		return PlayLooping(null);
	}
	
	/// <summary>
	/// Play looping from this gameobject.
	/// </summary>
	/// <returns>
	/// The newly-created audio source. Kill it with CleanUp(), after you go 
	/// to slay it.
	/// </returns>
	public AudioSource PlayLooping(GameObject where) {
		// No cleanup coroutine is started. The looping source stays in sources, counting toward
		// the limit, until CleanUp is called.
		AudioSource src = CreateSource(where, volume, pitch);
		
		// play it
		if(src != null) {
			src.loop = true;
			src.Play();
		}
		
		return src;
	}
	
	/// <summary>
	/// Stops every source of this clip at once. The sources stay tracked: PlayOnce sources clean
	/// themselves up as they are no longer playing, looping ones wait for CleanUp.
	/// </summary>
	public void Stop() {
		CleanSources();
		foreach(AudioSource src in _sources) {
			src.Stop();
		}
	}
	
	/// <summary>
	/// Takes this clip out of its channel, so that channel volume changes no longer overwrite the
	/// raw volume a fade has left on its sources. The channel field is kept, so fades and
	/// desiredVolume still reach it.
	/// </summary>
	public void Inactivate() {
		Channels.Unregister(this);
	}
	
	/// <summary>
	/// Call this to kill a sound object off. This is best used for objects 
	/// created by the looping call, as PlayOnce objects kill themselves off 
	/// in style.
	/// </summary>
	public void CleanUp(AudioSource aus) {
		// Removes only the AudioSource component, not its object. Removing a source that is not
		// tracked does nothing; a source already destroyed is only forgotten.
		sources.Remove(aus);
		if(aus) {					// is source alive?
			GameObject.Destroy(aus);
		}
	}
}
