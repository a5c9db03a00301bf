/*
 * Launches a homing rocket toward each hit or miss point. When the targeting system has a closest
 * object, the rocket locks onto it. Otherwise the rocket flies to the aim point and finds its own
 * target later. Each rocket gets this weapon's damage and the colliders of the whole hierarchy
 * this weapon belongs to.
 */
using UnityEngine;

public class HeatSeekingLauncher : Weapon {
	public GameObject rocketPrefab;
	public float launchSpeed = 10.0f;
	public float energizeDuration = 1;
	TargetingSystem targeting;
	Collider[] colliders;
	ManagedClip snd_fire;
	public float spread = 9;

	void Start () {
		targeting = transform.root.GetComponentInChildren<TargetingSystem>();
		colliders = transform.root.GetComponentsInChildren<Collider>();
		snd_fire = ManagedAudio.GetClip("rocketlaunchshort");
	}
		
    private HeatSeekingRocket SpawnRocket(Vector3 toPos) {
		GameObject rocket = Instantiate(rocketPrefab, transform.position, Quaternion.identity) as GameObject;
		Vector3 direction = (toPos - transform.position).normalized;
		rocket.transform.forward = direction;
		rocket.rigidbody.velocity = direction * launchSpeed;
		snd_fire.PlayOnce(transform.position);
		// Inverting combat.ignoreLayers gives a mask of every layer that is not ignored. OnMiss
		// then calls SetTarget, which runs Init again with this launcher's collider list.
		rocket.GetComponent<Rocket>().Init(parentColliders, ~combat.ignoreLayers);
		return rocket.GetComponent<HeatSeekingRocket>();
	}
		
	public override void OnHit(RaycastHit hit ) {
		OnMiss(hit.point);
	}

	public override void OnMiss( Vector3 position ) {
		HeatSeekingRocket rocket = SpawnRocket(position);
			if (targeting.closest != null) {
				// Passing the target's own position makes the rocket's offset zero, so it homes on
				// the target's pivot.
				rocket.SetTarget(colliders, targeting.closest.transform, targeting.closest.transform.position, ~combat.ignoreLayers);
		} else {
			// With no lock, the rocket steers to the aim point and starts looking for enemies
			// after its selfAcquireTime.
			rocket.SetTarget(colliders, position, ~combat.ignoreLayers);
			}
		rocket.damage = setting.damage;
		}
}
