using System.Collections.Generic;
using UnityEngine;

// this allows you to set up one object that can house all the clips for everything
// in the object will have a list that lets you create references to audioclips

[System.Serializable]
public class AudioElement
{
    public string name;
    public AudioClip clip;
	public bool expand;
    public float baseVolume = 1;
    public float baseRolloff = 0.1f;
    public float basePitch = 1;
    public float minimumDistance = -1; // -1 indicates not to alter the value.
	public int limit = -1; //The maximum number of instances that can be playing at once.  -1 indicates not to alter the value.
	
}

public class ManagedAudio : MonoBehaviour
{
    public List<AudioElement> audioClips;
    bool initialized;
	
    
    /// <summary>
    /// Static, so the lookup is shared by every ManagedAudio and outlives scene loads.
    /// </summary>
    private static Dictionary<string, ManagedClip> _clips;
	protected static Dictionary<string, ManagedClip> clips
	{
		get
		{
			if(_clips == null)
			{
               _clips = new Dictionary<string, ManagedClip>();
			}
			return _clips;
		}
	}
    
    // Use this for initialization
    void Awake()
    {
        Initialize();

    }
	
	void Initialize()
	{
		// Awake and GetClip can both call this, so it must only register once.
		if(initialized) return;
		initialized = true;
        
        foreach(AudioElement ae in audioClips){
            // First registration of a name wins; later elements with the same name are skipped.
            if(clips.ContainsKey(ae.name)) 
                //keep one audio element in each scene for handy dandy access
                continue;
            
            ManagedClip mc = ManagedClip.CreateClip(ae.clip, ae.baseVolume, ae.basePitch);
			mc.rolloffFactor = ae.baseRolloff;
			mc.minimumDistance = ae.minimumDistance;
			mc.concurrencyLimit = ae.limit;
            clips.Add(ae.name, mc);
            
            // Keeps the clip asset alive across scene loads, since the shared lookup still
            // references it.
            GameObject.DontDestroyOnLoad(ae.clip);
        }
	}
	
	public static ManagedClip GetClip(string name)
	{
		if(clips.ContainsKey(name))
		{
			return clips[name];
		}
		
		// A name not yet registered may belong to an object whose Awake has not run, so initialize
		// every ManagedAudio and look again.
		ManagedAudio[] aus = (ManagedAudio[]) GameObject.FindObjectsOfType(typeof(ManagedAudio));
		foreach(ManagedAudio au in aus)
		{
			au.Initialize();
		}
		
		if(clips.ContainsKey(name))
		{
			return clips[name];
		}
		
		Debug.LogWarning("Clip \"" + name + "\" is not present in audio list");
		return null;
	}
    
    /// <summary>
    /// Stops every registered clip whose name begins with group, e.g. "freezerzap1" and
    /// "freezerzap2" for "freezerzap".
    /// </summary>
    public static void StopAllClipsInGroup(string group)
    {
		foreach(KeyValuePair<string, ManagedClip> entry in clips)
		{
			if(entry.Key.StartsWith(group))
			{
				entry.Value.Stop();
			}
		}
    }
    
    /// <summary>
    /// Missing names add null, so the result always matches the input's length and order.
    /// </summary>
    public static List<ManagedClip> GetClips(string[] names)
    {
	    List<ManagedClip> mcs = new List<ManagedClip>(names.Length);
		for(int i=0;i<names.Length;i++)
		{
			mcs.Add(GetClip(names[i]));
		}
		
		return mcs;
    }
    
    public static List<ManagedClip> GetClips(List<string> names)
    {
	    List<ManagedClip> mcs = new List<ManagedClip>(names.Count);
		foreach(string name in names)
		{
			mcs.Add(GetClip(name));
		}
		
		return mcs;
    }
}
