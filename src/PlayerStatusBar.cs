/*
 * Lets the player place a shield with the "Use" button and shows shield and health as two bars,
 * each rotated between an empty and a full angle. Start prepares the shield and then waits a frame
 * in Init; Update does nothing until ready is set.
 */
using UnityEngine;
using System.Collections;

public class PlayerStatusBar : MonoBehaviour {
	public Transform		blueBar;
	public Transform 		redBar;
	
	public Vector3 fullRotation;
	public Vector3 emptyRotation;
	
	private Quaternion 		start;
	private Quaternion 		end;
	private CharacterStatus	status;
	
	private BatbotShield				shield;
	private Renderer 					blueRen;
	public Transform					head;
	
	public LayerMask					shieldCastLayers;
	
	private bool ready;
	

	void Start () {
		
		shield		= GetComponentInChildren<BatbotShield>();
		shield.Initialize();
		StartCoroutine("Init");
	}
	
	private IEnumerator Init(){	
		yield return 1;	// new transforms aren't in place until the end of the frame so just wait a frame
		// With either bar missing, the component disables itself, but Init still finishes setting
		// ready.
		if( blueBar == null || redBar == null ) enabled = false;
		if( blueBar != null ) blueRen = blueBar.GetComponentInChildren<Renderer>();
		status 		= transform.root.GetComponentInChildren<CharacterStatus>();
		start 		= Quaternion.Euler( emptyRotation);
		end 		= Quaternion.Euler( fullRotation );
		ready		= true;
	}
	
	void Update () {
		if( !ready ) return;
		
		if( Input.GetButtonUp( "Use" ) ){
			RaycastHit hit;
			// Casts 25 units from the head towards a point 4 units ahead of the body. The shield
			// is placed only on the "Surface" layer.
			Ray r	= new Ray( head.position, transform.position + transform.forward*4 - head.position );
			if( Physics.Raycast(	r, out hit, 25, shieldCastLayers.value ) ){
				if( hit.transform.gameObject.layer == LayerMask.NameToLayer( "Surface" ) ){
					Vector3 surface	= Vector3.up;
					// Surfaces tilted near horizontal keep their normal as the up axis. A floor
					// gives a dot product of 1 and uses its normal, while a wall gives 0 and falls
					// back to world up.
					if( Vector3.Dot( hit.normal, surface ) >= .2f ) surface = hit.normal;
					shield.Activate( hit.point, Quaternion.LookRotation( -transform.forward, surface ) );
				}
			}
		} 
		
		// Three cases follow: full and ready (white, full angle), active (white, draining by 1 −
		// progress), and recharging (grey, filling by progress).
		if( shield.shielded == false && shield.remaining.progress >= 1 && blueRen != null ){
			blueRen.material.color		= Color.white;
			blueBar.localRotation 			= Quaternion.Slerp( start, end, 1 );
		} else if( shield.shielded && blueRen != null ){
			blueRen.material.color		= Color.white;
			blueBar.localRotation 			= Quaternion.Slerp( start, end, Mathf.Clamp01( 1 - shield.remaining.progress ) );
		} else if( blueRen != null ){
			blueRen.material.color		= new Color( .5f,.5f,.5f,1 );
			blueBar.localRotation 			= Quaternion.Slerp( start, end, Mathf.Clamp01( shield.remaining.progress ) );
		}
		
		if( redBar != null ){
			Quaternion rot 	= Quaternion.Slerp( start, end, status.health / status.maxHealth);
			// The health bar eases toward its target at a rate of four times deltaTime per frame
			// instead of snapping.
			redBar.localRotation 		= Quaternion.Slerp( redBar.localRotation, rot, Time.deltaTime*4 );
		}
	}
}
