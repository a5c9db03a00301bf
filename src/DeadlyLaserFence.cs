/*
 * Damages the player inside the trigger while the fence is firing. DamagePlayer runs from Start
 * for the object's lifetime and hits every damageInterval. Run alternates firing and visibility
 * after startOffset until deactivation resets both.
 */
using UnityEngine;
using System.Collections;

public class DeadlyLaserFence : LaserFence {
		
	private bool _firing=false;
	private CharacterStatus insider;
	private BatbotAnimation anim;
	
	private bool firing {
		get {
			return _firing;
		}
		set {
			if(_firing != value) {
				_firing = value;
			}
		}
	}
	
	public float startOffset= 1.0f;
	
	public GameObject smokePrefab;
	
	public float firingDuration = 2.0f;
	public float idleDuration = 3.0f;
	
	public string playerTag = "Player";
	
	bool running = false;
	
	public float laserDamage = 10.0f;
	public float damageInterval = 0.2f;
	
	void Start() {
		// Scaled once at Start, so later changes to the game setting do not reach this fence.
		laserDamage *= GameSettings.GetDamageModifier();
		collider.isTrigger = true;
		StartCoroutine("DamagePlayer");
	}
	
	void OnTriggerEnter (Collider c){
		if(c.tag == playerTag) {
			
			// The tagged collider may sit on a child, so the status and animation components are
			// looked up through its parents.
			insider = Utils.GetComponentInParents<CharacterStatus>(c.transform);
			anim = Utils.GetComponentInParents<BatbotAnimation>(c.transform);
		}
	}
	
	
	IEnumerator DamagePlayer() {
		while(true) {
			if(insider != null && firing) {
				insider.Damage(laserDamage);
				anim.LaserHitEffect();
			}
			
			yield return new WaitForSeconds(damageInterval);
		}
	}
	
	void OnTriggerExit(Collider c) {
		if(c.tag == playerTag) {
			insider = null;
		}
	}
	
	public override void OnActivate() {
		StartCoroutine("Run");
	}
	
	public override void OnDeactivate() {
		StopCoroutine("Run");
		running = false;
		firing = false;
		Hide();
	}
	
	protected IEnumerator Run() {
		// Stops a second Run cycle from starting when OnActivate fires twice; OnDeactivate clears
		// the flag.
		if(running) {
			yield break;
		}
		running = true;
		
		yield return new WaitForSeconds(startOffset);
		
		while(true) {
			
			// Activate
			firing = true;
			
			Show();
			yield return new WaitForSeconds(firingDuration);
			
			// Deactivate
			firing = false;
			Hide();
			
			yield return new WaitForSeconds(idleDuration);
		}
	}
}
