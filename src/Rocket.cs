/*
 * Projectile that explodes on its first collision, leaving a decal and spawning an explosion that
 * carries its damage. Otherwise it is removed after destroyTime. Init must be called after
 * spawning: it sets the BulletControl layer mask, makes the rocket ignore the shooter's active
 * colliders and schedules Remove. Both exit paths stop particle emitters and unparent them, so
 * their particles are not destroyed along with the rocket.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
	public float decalSpawnDistance = 2;
	public float destroyTime;
	public float explosionDelay;
	public Vector3 explosionOffset = Vector3.up * 2;
	public GameObject explosionPrefab;
	public GameObject decalPrefab;
	public string explosionSoundId = "none";
	public float damage {
		get {
		return _damage;
	}
		set {
		// Zero or negative values are ignored, so damage keeps its previous value, 20 by default.
		if (value > 0)
			_damage = value;
	}
	}
	protected float _damage = 20;
	private CyclicPrefabSpawner spawner;
	private Vector3 direction;
	private float size;
	protected LayerMask mask;
	protected Collider[] _src;
	public bool overrideExplosionSound;
	private void Start()
	{
		spawner = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
		spawner.SetRespawnMessage(decalPrefab, true);
		direction = transform.forward;
	}
	public virtual void Init(Collider[] src, LayerMask m)
	{
		GetComponent<BulletControl>().layerMask = m;
		mask = m;
		_src = src;
        foreach (var s in src)
        {
            if (s.gameObject.active)
            {
                Physics.IgnoreCollision(collider, s);
            }
        }
		Invoke("Remove", destroyTime);
	}
	public void Remove()
	{
		StopAllCoroutines();
		foreach(ParticleAnimator anim in gameObject.GetComponentsInChildren<ParticleAnimator>())
		{
			anim.autodestruct = true;
		}
		foreach(ParticleEmitter emitter in gameObject.GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.transform.parent = null;
			emitter.emit = false;
		}
		Utils.SafeDestroy(gameObject);
	}
	private bool hasExploded;
	public void Explode()
	{
		// Repeated calls spawn at most one explosion.
		if(hasExploded)
		{
			return;
		}
		hasExploded = true;
		GameObject explode = (GameObject)Instantiate(explosionPrefab, transform.position + explosionOffset, Quaternion.identity);
		Explosion exp = explode.GetComponentInChildren<Explosion>();
		exp.damage = damage;
		exp.reportHits = true;
		if (overrideExplosionSound)
			exp.OverrideSound(explosionSoundId);

		ParticleEmitter emitter = gameObject.GetComponentInChildren<ParticleEmitter>();
		if(emitter != null)
		{
			emitter.emit = false;
			emitter.transform.parent = null;
		}
		Utils.SafeDestroy(gameObject);
	}
	private void OnCollisionEnter(Collision c)
	{
		// This is half of the flight direction minus the contact normal, and it orients the decal.
		// Flying along +z into a wall with normal -z gives (0,0,2)*0.5 = (0,0,1).
		var newDir = (direction - c.contacts[0].normal) * 0.5f;
		// The decal is placed decalSpawnDistance along the contact normal, off the surface.
		spawner.SpawnPrefab(decalPrefab, c.contacts[0].point + c.contacts[0].normal * decalSpawnDistance, Quaternion.LookRotation (newDir));
		Explode();
	}
}
