using UnityEngine;
using System.Collections;

public class AIGroddMeleeCombat : AICombat {


	private AIObject ai;


	public GameObject[] weapons;
	private bool hitting = false;
	private bool hurtCooldown = false;
	public float radius;
	public float height;
	public float hurtAnimationCooldown;

	public Vector3 capsuleCenter;

	private bool interrupt;

	private bool hurting = false;
	
	protected string attackName;
	
	// Use this for initialization
	void Awake () {
		ai = GetComponent<AIObject>();
	}
	
	public override Coroutine StartFighting(Navigator target) 	{
		// Only one Hitting coroutine may run; a second call while swinging clears a pending stop and
		// returns null instead of adding colliders twice.
		interrupt = false;
		if(hitting) {
			return null;
		}
		ai.navigation.FocusOn(ai.currentTarget);
		return this.StartCoroutine(Hitting());
	}
	
	public override Coroutine StopFighting() 	{
		interrupt = true;
		if(ai.anim != null) {
			ai.anim.CrossFade("run",ai.props.GetFadeInTime("run"));
		}
		return this.StartCoroutine("WaitForEnd");
	}

	private IEnumerator WaitForEnd() {
		// StopFighting completes only once both the attack loop and any hurt reaction have
		// finished.
		while(hitting || hurting) {
			yield return null;
		}
		yield break;
	}

	private IEnumerator PlayHurt() {
		hurting = true;
		// Random.Range with int arguments excludes the upper bound, so this picks hurt1 or hurt2.
		string anim = "hurt" + Random.Range (1, 3);
		yield return Utils.PlayAndFadeOutAnimation(ai.anim,anim,ai.props.GetFadeInTime(anim),0.3f);
		hurting = false;
		// After the hurt animation ends, further hits are ignored for hurtAnimationCooldown
		// seconds.
		hurtCooldown = true;
		yield return new WaitForSeconds(hurtAnimationCooldown);
		hurtCooldown = false;
		yield break;
	}

	private void OnHit() {
		// A hit during a hurt animation or its cooldown does not restart the reaction.
		if (!hurting && !hurtCooldown) {
			StartCoroutine ("PlayHurt");
		}
	}

	private IEnumerator Hitting() {
		hitting = true;

		//create capsule colliders for each of the weapons
		int WEAPONS = weapons.Length;
		CapsuleCollider[] cc = new CapsuleCollider[WEAPONS];
		for(int i = WEAPONS-1; i >= 0; i--) {
			//wait until this weapon no longer has a capsule collider
			while(weapons[i].GetComponent<CapsuleCollider>() != null) {
				yield return null;
			}
			cc[i] = weapons[i].AddComponent<CapsuleCollider>();
			if(cc[i] != null) {
				cc[i].radius = this.radius;
				cc[i].height = this.height;
				cc[i].center = this.capsuleCenter;
				// Direction 0 lays the capsule along the weapon's local X axis.
				cc[i].direction = 0;
				cc[i].tag = "MeleeGrodd";
			}
		}

		float chance = 0.2f;

		//pick a random attack animation.
		int attack;
		while(!interrupt) {
			// Gives attack1 or attack2; then with chance 0.2 attack3 replaces it.
			attack = Random.Range(1, 3);

			if (Random.value < chance)
			{
				attack = 3;
			}
			
			attackName = "attack" + attack;
			yield return Utils.PlayAnimationUntilTime(ai.anim,attackName,ai.props.GetFadeInTime(attackName),0.7f);
		}
		
		//remove the capsule colliders since attack is interrupted.
		for(int i = WEAPONS-1; i >= 0; i--) {
			// Destroy is deferred to the end of the frame, which is why the loop above waits for
			// the component to disappear.
			Destroy(cc[i]);
		}
		// attackName holds the last attack played; if interrupt was already set, no attack ran and
		// it may still be null.
		yield return Utils.FadeOutAnimation(ai.anim,attackName,ai.props.GetFadeInTime(attackName));
		hitting = false;
		// A StartFighting during the fade-out cleared interrupt; its fight starts now.
		if(!interrupt) StartFighting(null);
	}
};
