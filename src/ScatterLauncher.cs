/*
 * Weapon that lobs a grenade in an arc toward a hit or miss point. Start fixes launchSpeed as
 * sqrt(range*G), the speed whose 45-degree flat-ground range equals range.
 */
using UnityEngine;

public class ScatterLauncher : Weapon
{
	public GameObject grenadePrefab;
	public AudioClip launchClip;
	private ManagedClip launchSound;
	private float launchSpeed = 5f;
	private float G;
	private ManagedClip snd_fire;
	private void Start()
	{
		this.snd_fire = ManagedAudio.GetClip("batbotfirescatter");
		this.G = Mathf.Abs(Physics.gravity.y);
		this.launchSpeed = Mathf.Sqrt(range * G);
	}
	private void SpawnRocket(Vector3 position)
	{
		snd_fire.PlayOnce(transform.position);
		Vector3 delta = position - transform.position;
        float d = Mathf.Min(delta.magnitude, range);
        // The angle comes from the flat-ground range formula d = v²·sin(2θ)/G. Since v² = range*G
        // and d is capped at range, the asin argument stays within 0..1. For example, d = range/2
        // gives asin(0.5)/2 = 15 degrees.
        float theta = 0.5f * Mathf.Asin(G * d / (launchSpeed * launchSpeed));
        float m = Mathf.Tan(theta) * d;
        Vector3 flatPosition = new Vector3(position.x, 0, position.z);
        // The aim point is the target dropped to y 0 and then raised by m = tan(theta)*d.
        Vector3 dir = (flatPosition + m * Vector3.up - transform.position).normalized;
        GameObject r = (GameObject)Instantiate(grenadePrefab, transform.position, transform.rotation);
        r.rigidbody.velocity = dir * launchSpeed;
        Rocket rs = r.GetComponent<Rocket>();
		if(rs != null)
			rs.Init(parentColliders, ~combat.ignoreLayers);
	}
	public override void OnHit(RaycastHit hit)
	{
		SpawnRocket(hit.point);
	}
	public override void OnMiss(Vector3 position)
	{
		SpawnRocket(position);
	}
}
