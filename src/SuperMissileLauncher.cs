/*
 * Weapon that fires a rocket straight toward a hit or miss point at launchSpeed. SpawnRocket faces
 * the rocket along the normalized direction. It calls Init with the shooter's colliders and the
 * inverted ignore mask, then applies the weapon's damage setting.
 */
using UnityEngine;

public class SuperMissileLauncher : Weapon
{
	public GameObject rocketPrefab;
	public float launchSpeed = 5f;
	public string launchSoundId = "batbotfiremissileheavy";
	private ManagedClip launchSound;
	private void Start()
	{
		launchSound = ManagedAudio.GetClip(launchSoundId);
	}
	private void SpawnRocket(Vector3 dir)
	{
		launchSound.PlayOnce(transform.position);
		dir = dir.normalized;
		GameObject r = (GameObject)Instantiate(rocketPrefab, transform.position, Quaternion.identity);
		r.transform.forward = dir;
		r.rigidbody.velocity = dir * launchSpeed;
		Rocket rs = r.GetComponent<Rocket>();
		rs.Init(parentColliders, ~combat.ignoreLayers);
		// Rocket's damage setter ignores values of zero or less, so the rocket keeps its prior
		// damage in that case.
		rs.damage = setting.damage;
	}
	public override void OnHit(RaycastHit hit)
	{
		SpawnRocket(hit.point - transform.position);
	}
	public override void OnMiss(Vector3 position)
	{
		SpawnRocket(position - transform.position);
	}
}
