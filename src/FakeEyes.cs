/*
 * A zero-range EyesBase that registers as prey with the scene's VisibilitySystem only while
 * active, and ignores range events. If Activate runs before Start or no system exists, only
 * isActive changes.
 */
using UnityEngine;

public class FakeEyes : EyesBase, RangeEntity
{

    private VisibilitySystem visi;


	// Use this for initialization
	void Start ()
	{
        visi = (VisibilitySystem)FindObjectOfType(typeof(VisibilitySystem));	
	}


    public float range { get{ return 0; } }

    public void Activate()
    {
        isActive = true;        

        if (visi != null)
            visi.SubscribePrey(this);
    }
    public void Deactivate()
    {
        isActive = false;

        if (visi != null)
            visi.UnsubscribePrey(this);
    }

    public void OnEnterRange(RangeEntity other)
    {
     
    }

    public void OnExitRange(RangeEntity other)
    {
       
    }
}
