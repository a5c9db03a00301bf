/*
 * Drives this character's animation clips and sounds from the modes of its movement and combat
 * scripts. Update polls those scripts and, on any change, calls SetMoveAnimation and
 * SetCombatAnimation, which crossfade clips and start coroutines for footsteps, sword swings and
 * the minigun. The footstep coroutines share the interruptWalk and interruptStrafe flags with
 * SetMoveAnimation, which sets them to end a loop. Start loads clips, then calls OnEnable before
 * Reset, because Reset already plays clips through anim and props. Die and ForceIdle set flags
 * that make Update return early and then disable the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatbotAnimation : MonoBehaviour {
	ManagedClip stepASound;
	public float stepOneLocation = 0.15f;
	ManagedClip stepBSound;
	public float strafeLocation = 0.5f;
	ManagedClip snd_hydraulic;
	ManagedClip deathSound;
	ManagedClip megajumpSound;
	ManagedClip megajumpLandSound;
	
	CombatScript combat;
	MovementScript movement;
	Animation anim;
	AnimationProperties props;
	MovementMode moveMode;
	
	CombatMode combatMode;
	
	bool dead;
	bool forceIdle;
	string[] swings = new string[]{"swordswing1","swordswing2" };
	string[] swingsc = new string[]{"swordswing1_cut","swordswing2_cut" };
	
	public List<Transform> sparkLocations;
	public Transform zapLocation;
	public GameObject sparkPrefab;
	public GameObject zapPrefab;
	public GameObject laserZapPrefab;
	
	public void Reset () {
		// When several MovementScript components are enabled, the last one found wins, since each
		// enabled one overwrites movement.
		var scripts = GetComponents(typeof(MovementScript));
		if(scripts != null) {
			foreach(MonoBehaviour s in scripts) {
				 if(s.enabled == true) {
					movement = (MovementScript)s; 
				}
			}
		}
		combat = (CombatScript)GetComponent(typeof(CombatScript));
		
		SetMoveAnimation();
		SetCombatAnimation();
	}
	
	void Start () {
		stepASound = ManagedAudio.GetClip("batbotstep1");
		stepBSound = ManagedAudio.GetClip("batbotstep2");
		snd_hydraulic = ManagedAudio.GetClip("batbothydraulic");
		deathSound = ManagedAudio.GetClip("batbotdeath");
		OnEnable();
		
		Reset ();
	}
	
	void OnHit (DamageType damageType) {
		if(damageType == DamageType.laser) {
			string[] names = {"GetHit_LeftShoulder","GetHit_RightShoulder","GetHit_Heavy"};
			var name = (string)Utils.PickRandom(names);
	 		// The fade-in time of the chosen clip is used for both its fade-in and its fade-out.
	 		// Other damage types play no reaction.
	 		Utils.PlayAndFadeOutAnimation(anim, name, props.GetFadeInTime(name), props.GetFadeInTime(name));
		}
	}
	
	void MegaJump () {
		StartCoroutine("MegaJumpImpl");
	}
	
	IEnumerator MegaJumpImpl () {
		// earthquake
		ManagedAudio.GetClip(megaJumpSoundId).PlayOnce(transform.position);
		// Input stays off until the coroutine's last line, so stopping it early leaves input
		// disabled.
		SendMessage("SetInputState",false,SendMessageOptions.DontRequireReceiver);
		// Rewinding to zero makes the 0.8 check below wait for a fresh run of the jump even if the
		// clip was played before.
		anim["earthquake_jump"].time = 0.0f;
		anim.CrossFade("earthquake_jump", props.GetFadeInTime("earthquake_jump"));
		while(anim["earthquake_jump"].normalizedTime < 0.8f) {
			yield return null;
		}
			
		// Impact effects fire at 80% of the jump clip, one second before it blends out.
		Instantiate(megaJumpPrefab, transform.position, Quaternion.identity);
		ManagedAudio.GetClip(megaJumpLandId).PlayOnce(transform.position);
		SendMessage("MegaJumpImpact");
		
		var shake = Camera.main.GetComponent<CameraShaker>();
		shake.Shake(1.0f);
		
		// Blend out
		yield return new WaitForSeconds(1.0f);
		anim.Blend("earthquake_jump", 0.0f, props.GetFadeInTime("earthquake_jump"));
		SendMessage("SetInputState",true,SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEnable () {
		anim = GetComponentInChildren<Animation>();
		props = GetComponentInChildren<AnimationProperties>();
	}
	
	bool runSoundPlaying = false;
	
	IEnumerator PlayWalkSounds (string animName) {
		// Only one sound loop runs at a time; a repeated start while one is active returns at
		// once, and the running loop keeps its original clip name and goes on.
		if(runSoundPlaying) {
			interruptWalk = false;
			yield break;
		}
	
		runSoundPlaying = true;
		interruptWalk = false;
		
		while(!interruptWalk) {
			// Abs then % 1 gives the position within the current loop, even for negative times.
			// For example, 2.3 and -1.3 both give 0.3. With stepOneLocation at 0.15, step A sounds
			// at 0.15 and step B at 0.65.
			while (Mathf.Abs(anim[animName].normalizedTime) % 1 < stepOneLocation) {
				yield return 1;
			}
			
			stepASound.PlayOnce(gameObject);
			snd_hydraulic.PlayOnce(gameObject);
			
			if(interruptWalk) {
				break;
			}
			
			while (Mathf.Abs(anim[animName].normalizedTime) % 1 < stepOneLocation + 0.5f) {
				yield return 1;
			}
			
			if(interruptWalk) {
				break;
			}
			stepBSound.PlayOnce(gameObject);
			snd_hydraulic.PlayOnce(gameObject);
			
			// Waits for the clip to wrap below the second step point, so each loop plays each step
			// once.
			while (Mathf.Abs(anim[animName].normalizedTime) % 1 >= stepOneLocation + 0.5f) {
				yield return 1;
			}
		}
		
		runSoundPlaying = false;
	}
	
		
	bool strafeSoundPlaying;
	
	IEnumerator PlayStrafeSounds (string animName) {
		if(strafeSoundPlaying) {
			interruptStrafe = false;
			yield break;
		}
	
		strafeSoundPlaying = true;
		interruptStrafe = false;
		
		while(!interruptStrafe) {
			// The timing is copied once per loop, so an edit to strafeLocation mid-loop cannot
			// make the wait loops below disagree.
			var currentStrafeTiming = strafeLocation;
			while (Mathf.Abs(anim[animName].normalizedTime) % 1 < 0.2f) {
				yield return 1;
			}
			snd_hydraulic.PlayOnce(gameObject);
			if(interruptStrafe) {
				break;
			}
			while (Mathf.Abs(anim[animName].normalizedTime) % 1  < currentStrafeTiming) {
				yield return 1;
			}
			if(interruptStrafe) {
				break;
			}
			
			stepASound.PlayOnce(gameObject);
			snd_hydraulic.PlayOnce(gameObject);
			
			while (Mathf.Abs(anim[animName].normalizedTime) % 1 >= currentStrafeTiming) {
				yield return 1;
			}
		}
		strafeSoundPlaying = false;
	}
	
	bool interruptWalk;
	bool interruptStrafe;
	void SetMoveAnimation () {
		// Loops end only at their next flag check, so a step sound may still play after the mode
		// changes.
		if ((moveMode &  MovementMode.running) == 0) {
			interruptWalk = true;
		}	
			
		if ((moveMode &  MovementMode.strafing) == 0) {
			interruptStrafe = true;
		}
		
		if ((moveMode &  MovementMode.running) != 0) {
			// Running takes precedence over turning, and turning over strafing. Any run without
			// the forwards bit uses the backwards clip.
			var animName = (movement.moveDirection & MoveDirection.forwards) == 0 ? "RunBackwards" : "run";
			anim.CrossFade (animName, props.GetFadeInTime(animName));
			StartCoroutine("PlayWalkSounds", animName);
		}
		else if ((moveMode &  MovementMode.turning) != 0) {
			anim.CrossFade ("sidestep", props.GetFadeInTime("sidestep"));
		}
		else if ((moveMode &  MovementMode.strafing) != 0) {
			// Signs the speed by the direction, so the clip plays backwards for right strafes.
			anim["strafe_left"].speed = Mathf.Abs(anim["strafe_left"].speed) * ((movement.moveDirection & MoveDirection.left) == 0 ? -1.0f : 1.0f);
			anim.CrossFade ("strafe_left", props.GetFadeInTime("strafe_left"));
			StartCoroutine("PlayStrafeSounds", "strafe_left");
		}
		else {
			anim.CrossFade ("stand", props.GetFadeInTime("stand"));
		}

	}
	
	int curSwing = 0;
	
	IEnumerator ShootGun () {
		string animName;
		string animLoopName;
		// While moving, the "_cut" variants are used, the same rule that Swing and the rocket
		// branch follow.
		animName = moveMode != MovementMode.idle ? "Preperation_Minigun_cut" : "Preperation_Minigun";
		animLoopName = moveMode != MovementMode.idle ? "Shoot_Minigun_cut" : "Shoot_Minigun";
		 	
		anim.CrossFade(animName, props.GetFadeInTime(animName));
		// The loop clip starts only once the preparation clip has played through once.
		while(anim[animName].normalizedTime < 1.0f) {
			yield return null;
		}

		anim.CrossFade(animLoopName, props.GetFadeInTime(animLoopName));
	}

	IEnumerator Swing () {
		// Each call moves to the other of the two swing clips.
		curSwing = Utils.CyclicAdd(curSwing, 1, swings.Length);
		
		var animName = moveMode != MovementMode.idle ? swingsc[curSwing] : swings[curSwing];
		// Rewinds the clip so that a repeated swing of the same clip replays from its start.
		anim[animName].time = 0.0f;
		anim.CrossFade(animName, props.GetFadeInTime(animName));
		
		yield return Timer.WaitForAnimation(anim[animName]);
		
		anim.Blend(animName, 0.0f, 0.4f);
	}
	
	void SetCombatAnimation () {
		// Only one attack clip starts, by priority: rocket, then sword, then gun.
		if((combatMode & CombatMode.rocket) != 0) {
			if(moveMode == MovementMode.idle) {
				anim.CrossFade("Shoot_Rocket", props.GetFadeInTime("Shoot_Rocket"));
			}
			else {
				anim.CrossFade("Shoot_Rocket_cut", props.GetFadeInTime("Shoot_Rocket_cut"));
			}
		}
		else if((combatMode & CombatMode.sword) != 0) {
			StartCoroutine("Swing");
		}
		else if((combatMode & CombatMode.gun) != 0) {
			StartCoroutine("ShootGun");
		}
		
		// Without the gun bit, any running ShootGun is stopped and all four minigun clips fade to
		// zero weight over 0.5 s, whichever of them was playing.
		if((combatMode & CombatMode.gun) == 0) {
			StopCoroutine("ShootGun");
			anim.Blend("Shoot_Minigun", 0.0f, 0.5f);
			anim.Blend("Preperation_Minigun", 0.0f, 0.5f);
			anim.Blend("Shoot_Minigun_cut", 0.0f, 0.5f);
			anim.Blend("Preperation_Minigun_cut", 0.0f, 0.5f);
		}
	}
	
	void Die () {
		if(dead) {
			return;
		}
		Score.Commit();
		dead = true;
		anim.CrossFade("Death", props.GetFadeInTime("Death"));
		StartCoroutine("Sparks");
	
		StartCoroutine("Current");
		
		StartCoroutine("Ragdoll");
		// Disabling stops Update, but the coroutines just started keep running, as Unity
		// coroutines continue on a disabled component.
		enabled = false;
		deathSound.PlayOnce();
	}
	
	void ForceIdle () {
		if(forceIdle) {
			return;
		}
		forceIdle = true;
		anim.CrossFade("stand", props.GetFadeInTime("stand"));
		
		// Clearing the combat mode and reapplying it runs the same cleanup as a normal mode
		// change. Disabling afterwards keeps Update from restoring the scripts' modes.
		combatMode = CombatMode.idle;
		SetCombatAnimation();
		
		enabled = false;
	}
	
	IEnumerator Ragdoll () {
		yield return new WaitForSeconds(3.0f);
		
		yield return DecoratePlayer.instance.GetRagdoll(gameObject);
		
		// At 3 s this runs after Current has created deathZap at 0.6 s, and it moves the zap onto
		// the ragdoll's child that has the same name as zapLocation.
		var obj = DecoratePlayer.ragdollObject;
		deathZap.target = Utils.Find(obj, zapLocation.name).transform;
	}
	
	IEnumerator Sparks () {
		yield break;
	}
	
	ZapLocal deathZap;
	
	IEnumerator Current () {
		yield return new WaitForSeconds(0.6f);
		var n = (GameObject)Instantiate(zapPrefab, Vector3.zero, Quaternion.identity);
		deathZap = n.GetComponent<ZapLocal>();
		deathZap.target = zapLocation;
		
		yield return new WaitForSeconds(2.4f);
		// The zap flickers forever: off for 0.5 to 1.0 s, then on for 0.1 to 0.3 s.
		while(true) {
			deathZap.Deactivate();
			yield return new WaitForSeconds(Random.Range(0.5F, 1.0F));
			deathZap.Activate();
			yield return new WaitForSeconds(Random.Range(0.1F, 0.3F));
		}
	}

	public void LaserHitEffect () {
		LaserHitEffect (LaserZapType.red);
	}
	
	float hitTime = 0.0f;
	
	bool laserRunning = false;
	
	public void LaserHitEffect (LaserZapType zaptype) {
		// Each hit refreshes hitTime, while only one effect object exists at a time. For hits at
		// 0, 0.3 and 0.6 s, the single zap is destroyed at about 1.1 s.
		hitTime = Time.time;
		if(!laserRunning)
			StartCoroutine("LaserEffect", zaptype);
	}
	
	IEnumerator LaserEffect (LaserZapType zaptype) {
		laserRunning = true;
		ManagedAudio.GetClip("batbotlaserfencedamage").PlayOnce(gameObject);
		GameObject laserZapObj;
		
		if(zaptype == LaserZapType.red) {
			laserZapObj = (GameObject)Instantiate(laserZapPrefab, Vector3.zero, Quaternion.identity);
		}
		else {
			laserZapObj = (GameObject)Instantiate(zapPrefab, Vector3.zero, Quaternion.identity);
		}
		
		var zap = laserZapObj.GetComponent<ZapLocal>();
		zap.target = zapLocation;
		
		while(Time.time - hitTime < 0.5f) {
			yield return null;
		}
		Utils.SafeDestroy(laserZapObj);
		laserRunning = false;
	}
	
	void Update () {
		if(dead || forceIdle) {
			return;
		}
		
		// Changes are detected by comparing against cached modes, so the clips are only crossfaded
		// again when a mode actually changes.
		if(movement != null && movement.movementMode != moveMode) {
			moveMode = movement.movementMode;
			SetMoveAnimation();
		}
		if(combat != null && combat.combatMode != combatMode) {
			combatMode = combat.combatMode;
			// Movement is reapplied on a combat change too, which crossfades the move clip back in
			// beside the new attack clip. A sound loop that is already running returns at once.
			SetMoveAnimation();
			SetCombatAnimation();
		}
	}
	
	/// <summary>
	/// megaJumpSoundId has no default, so it must be set for MegaJump's first sound.
	/// </summary>
	public GameObject megaJumpPrefab;
	public string megaJumpSoundId;
	public string megaJumpLandId = "megajumpland";
}
