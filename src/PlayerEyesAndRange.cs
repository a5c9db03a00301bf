/*
 * Registers the player as prey with the scene's VisibilitySystem and as an activator with its
 * RangeSystem. It also keeps a waypoint named "AimTarget" carrying FakeEyes, which SetFakeEyes
 * moves onto the player's AimTarget child. Get and Release switch it on or off only when needed.
 */
using UnityEngine;

public class PlayerEyesAndRange : EyesBase, RangeEntity {
	private VisibilitySystem visi;
	private RangeSystem rsys;
	
	private GameObject waypoint;
	void Start () {
		isActive = true;
		
		visi	= (VisibilitySystem)FindObjectOfType( typeof(VisibilitySystem));
		if( visi != null)
			visi.SubscribePrey (this);
		
		rsys	= (RangeSystem)FindObjectOfType( typeof(RangeSystem));
		if( rsys != null )
			rsys.SubscribeActivator( this );
		
		waypoint	= SimpleWaypoint.Create( transform.position, "AimTarget" ).connectedGameObject;
		waypoint.AddComponent<FakeEyes>();
	}	
	
	/// <summary>
	/// Logs the request and reports a range of 0.
	/// </summary>
	public float range{
		get{
			Debug.Log("Range requested");
			return 0;
		}
	}
	
	public void SetFakeEyes(){
		waypoint.transform.position	= Utils.Find( objectRoot, "AimTarget" ).transform.position;
	}
	
	public Eyes GetFakeEyes(){
		FakeEyes eyes	= waypoint.GetComponent<FakeEyes>();
		// Activation is skipped if the eyes are already active, so repeated calls do no harm.
		if( !eyes.isActive ) eyes.Activate();
		return eyes;
	}
	public Eyes ReleaseFakeEyes(){
		FakeEyes eyes	= waypoint.GetComponent<FakeEyes>();
		if( eyes.isActive ) eyes.Deactivate();
		return eyes;
	}
	public void OnEnterRange( RangeEntity other ){
	}
	
	public void OnExitRange( RangeEntity other ){
	}
}
