using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts a looping roll sound and plays a crash sound when it first collides. The roll sound stops
/// five seconds after the last collision ends. On hitting a Battlebot, the barrel explodes: it
/// spawns a configured Explosion, unparents its particle emitters, and either returns itself to the
/// cyclic spawner or is destroyed. Respawn puts the emitters back at their saved local positions.
/// </summary>
public class PoisonBarrel : MonoBehaviour {
	public GameObject explosionPrefab;
	private ManagedClip snd_roll;
	private List<ManagedClip> snd_crash;
	
	private AudioSource rollSound;
	private CyclicPrefabSpawner cycler;
	private Quaternion startRotation;

	public bool useCyclicSpawner;
	private bool running = false;
	
	public float explosionDamage = 20f;
	public float explosionRange = 8f;
	public bool explosionShake = true;

	/// <summary>
	/// Holds the starting local position of each child emitter, recorded in Start, so DoRespawn can
	/// reattach the emitters after Die has detached them.
	/// </summary>
	private Dictionary<Transform,Vector3> objectPositions;

	// Use this for initialization
	void Start () {
		snd_roll = ManagedAudio.GetClip("barrelroll");
		snd_crash = ManagedAudio.GetClips(new string[] {"barrelhit1", "barrelhit2"});

		cycler = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
		objectPositions = new Dictionary<Transform, Vector3>();

		ParticleEmitter[] particles = gameObject.GetComponentsInChildren<ParticleEmitter>();
		if(particles != null){
			foreach(ParticleEmitter pe in particles)
				objectPositions.Add(pe.transform,pe.transform.localPosition);
		}
	}

	private void Respawn() {

		StartCoroutine("DoRespawn");

	}
	private IEnumerator DoRespawn() {

		yield return null;		//Delay so that the parent stuff operates after the parent has actually been deleted

		foreach(KeyValuePair<Transform,Vector3> obj in objectPositions) {
			obj.Key.parent = transform;
			obj.Key.localPosition = obj.Value;
			obj.Key.gameObject.GetComponent<ParticleEmitter>().emit = true;
		}
	}


	/// <summary>
	/// Die is also reached by SendMessage("Die"), so the roll-sound cleanup is guarded by the
	/// running flag.
	/// </summary>
	private void Die() {
		if(running) {
			running = false;
			snd_roll.CleanUp(rollSound);
		}
		GameObject exp = Instantiate(explosionPrefab,transform.position,Quaternion.identity) as GameObject;
		Explosion exp_script = exp.GetComponent<Explosion>();
		exp_script.damage = explosionDamage;
		exp_script.range = explosionRange;
		if(!explosionShake) {
			exp_script.shakeMaxAmplitude = 0f;
			exp_script.shakePower = 0f;
		}

		ParticleEmitter[] particles = gameObject.GetComponentsInChildren<ParticleEmitter>();
		if(particles != null){
			// Detaching the emitters lets their particles stay in the scene after the barrel is
			// removed.
			foreach(ParticleEmitter pe in particles) {
				pe.emit = false;
				if(pe.gameObject != null)
					pe.transform.parent = null;
			}
		}
		if(useCyclicSpawner) {
			// Motion is cleared before the barrel goes back to the spawner, so it does not keep
			// moving when it is reused.
			if(rigidbody != null) {
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				rigidbody.Sleep();
			}
			cycler.Destroy(gameObject);
		}
		else
			Utils.SafeDestroy(gameObject);
	}
	
	private void OnCollisionExit() {
		// Restarting Clean means the sound stops five seconds after the latest collision ends, not
		// the first.
		StopCoroutine("Clean");
		if(gameObject.active)
			StartCoroutine("Clean");

	}
	private IEnumerator Clean() {
		yield return new WaitForSeconds(5f);
		if(running) {
			running = false;
			snd_roll.CleanUp(rollSound);
		}
	}
	
	private void OnDestroy()
	{
		snd_roll.CleanUp(rollSound);
		StopAllCoroutines();
	}
	
	void OnCollisionEnter(Collision c) {
		// The running flag makes the crash and roll sounds start only once until Clean or Die
		// resets it.
		if(!running) {
			running = true;
			snd_crash.PickRandom().PlayOnce(transform.position);
			rollSound = snd_roll.PlayLooping(gameObject);
		}
		if(c.gameObject.layer == LayerMask.NameToLayer("Battlebot")) {
			Die();
		}
	}
}
