using UnityEngine;
using System.Collections;

public class AIHostileSniperCombat : AICombat
{
	// the time the AI waits in between shots
	public float timeBetweenShots = 3.0f;

	// the time the AI waits before it begins shooting
	public float timeBeforeFirstShot = 0.3f;
	// minimum and maximum factor the time before first shot can be increased or decreased with
	public float firstShotVariation = 0.5f;

	// how long is the shooting animation? (currently not used!)
	public float shotDuration = 0.5f;

	// when shooting the sniper decides to hit only if the aiming vector is at least this parallel to the
	// target vector. Therefore a value of 1 means the sniper will only shoot if the target is directly in front of
	// him and below 0 it will shoot no matter where. Suggested value: 0.5f
	public float minimumAngle = 0.65f;

	// the capsule of this object (for ducking)
	public CapsuleCollider capsule;

	// the height of the ducked sniper
	public float duckedHeight;

	// the quad to spawn moving along the shot way
	public GameObject shotQuad;

	// the quad to spawn impacted at the place the shot hit an object
	public GameObject impact;

	// our AIObject
	private AIObject ai;

	// the height of the sniper while standing
	private float normalHeight;

	// the moment (in terms of shooting animation, >= 0f && <= 1f) when the sniper fires
	public float fireMoment = 0.7f;

	// the components needed
    private AIAim aim;
    public MuzzleFlash muzzleFlash;

	// Audio:
    private ManagedClip snd_rifleFire;

	void Awake()
	{
		// Cached before any Duck call so Stand can restore the original capsule height.
		normalHeight = capsule.height;
		ai = GetComponent<AIObject>();
		aim = GetComponent<AIAim>();
		snd_rifleFire = ManagedAudio.GetClip("sniperriflefire");
        muzzleFlash = GetComponent<MuzzleFlash>();

		// The extra delay is only ever added, so the first shot comes between timeBeforeFirstShot
		// and timeBeforeFirstShot + firstShotVariation seconds after spawn.
		timeBeforeFirstShot += Random.Range(0f, firstShotVariation);
	}
	
	void Duck()
	{
		capsule.height = duckedHeight;
		// The center is kept at half the height so the capsule's bottom stays on the ground, e.g.
		// height 1 gives a center y of 0.5.
		capsule.center = new Vector3(capsule.center.x, duckedHeight * 0.5f, capsule.center.z);
		ai.anim.CrossFade("stand", ai.props.GetFadeInTime("stand"));
	}
	
	void Stand()
	{
		capsule.height = normalHeight;
		capsule.center = new Vector3(capsule.center.x, normalHeight * 0.5f, capsule.center.z);
		ai.anim.Blend("stand", 0f, ai.props.GetFadeInTime("stand"));
	}
	
	void OnCover()
	{
		// Started by name with the target, as in StartFighting, after stopping any running Snipe
		// so only one shooting loop runs.
		StopCoroutine("Snipe");
		StartCoroutine("Snipe", ai.targetNavigator);
	}
	
	void OnLeaveCover()
	{
		Stand();
		StopCoroutine("Snipe");
	}
	
	void Shoot()
	{
		// No shot, sound or trail is produced while the real target eyes are inactive.
		if (!ai.realTargetEyes.isActive) {
			return;
		}
		
		Vector3 aim_tmp;
		Vector3 muzzlePos;
		Collider hitSuspect;
		
		if (aim.GetAim(out muzzlePos, out aim_tmp, out hitSuspect)) {
			// A dot product below minimumAngle means the aim point is too far off the facing
			// direction, so the shot is dropped silently.
			if (Vector3.Dot ((aim_tmp - muzzlePos).normalized, this.transform.forward) < minimumAngle) {
				return;
			} else {
				SniperTrail.Create(shotQuad, muzzlePos, aim_tmp);
				
				Object.Instantiate(impact, aim_tmp, Quaternion.identity);
				snd_rifleFire.PlayOnce(gameObject);
				SendMessage("OnShoot", null, SendMessageOptions.DontRequireReceiver);
				
				if (hitSuspect != null) {
					hitSuspect.SendMessage("SniperRifleHit", aim_tmp, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	IEnumerator Snipe (Navigator target)
	{
		yield return new WaitForSeconds(timeBeforeFirstShot);
		while(true) {
			// While disabled the loop only waits a frame and resumes shooting once the state
			// changes.
			if (ai.state == AIState.disabled) {
				yield return null;
			} else {
				Stand();

				// the shooting animation
				ai.anim.CrossFade("attack", ai.props.GetFadeInTime("attack"));

				// when has the sniper to fire?
				float total = ai.anim["attack"].length;
				// With fireMoment 0.7 and a 1 s clip, the shot fires at 0.7 s and the sniper ducks
				// 0.3 s later.
				float t1 = fireMoment * total;
				float t2 = (1f-fireMoment) * total;

				// shoot in the animation (start standing? <-- Now we do!! ;) )
				yield return new WaitForSeconds(t1);
				Shoot();

				// wind up the weapon again
				yield return new WaitForSeconds(t2);
				Duck();

				// wait until the next round
				yield return new WaitForSeconds(timeBetweenShots);
			}
		}
	}

	public override Coroutine StartFighting(Navigator target)
	{
		Duck();
	    
		// Started by name so StopCoroutine("Snipe") in StopFighting and OnLeaveCover can stop it.
		return StartCoroutine("Snipe", target);
	}

	public override Coroutine StopFighting()
	{
		StopCoroutine("Snipe");

		return null;
	}
}
