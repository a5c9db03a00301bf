/*
 * Runs a spin-up machine gun. Starting fire plays a spin-up sound, waits spinupTime, then loops
 * the spin and fire sounds and flickers a muzzle flash until fire stops. Each hit either damages a
 * character directly or leaves a bullet hole, and every shot draws a tracer to the hit or miss
 * point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MachineGun : Weapon {

	public GameObject dustPrefab;
	public GameObject bulletHolePrefab;
	ManagedClip snd_spinup;
	ManagedClip snd_spin;
	ManagedClip snd_fire;
	ManagedClip snd_spindown;
	AudioSource soundFire;
	AudioSource soundSpin;
	public GameObject shotQuad;
	Renderer flare;
	Light flareLight;

	CyclicPrefabSpawner spawner;

	bool firing;
	
	public override void OnDeactivate() {
		if (firing) {
			OnStopFire();
		}
	}
	
	//in case these things ever need multiple random sfx
	
	List<ManagedClip> _hitSounds;

	void Start () {
		spawner = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
		spawner.SetMaximum(bulletHolePrefab, 15);
		
		// The first Renderer and Light found on this object or its children serve as the muzzle
		// flash.
		flare = GetComponentInChildren<Renderer>();
		flareLight = GetComponentInChildren<Light>();
		flare.enabled = false;
		flareLight.enabled = false;
		snd_fire = ManagedAudio.GetClip("batbotminigunfire");
		snd_spin = ManagedAudio.GetClip("batbotminigunspin");
		snd_spinup = ManagedAudio.GetClip("batbotminigunspinup");
		snd_spindown = ManagedAudio.GetClip("batbotminigunspindown");
		_hitSounds = new List<ManagedClip>();
		_hitSounds.Add(ManagedAudio.GetClip("impactstone1"));
		_hitSounds.Add(ManagedAudio.GetClip("impactstone2"));
		_hitSounds.Add(ManagedAudio.GetClip("impactstone3"));
	}
	
	public override void OnStartFire() {
		// The coroutine is started by name so that OnStopFire can stop it by the same name.
		StartCoroutine("StartSpinup");
	}
	
	IEnumerator StartSpinup() {
		firing = true;
		snd_spinup.PlayOnce();
		yield return new WaitForSeconds(spinupTime);
		soundSpin = snd_spin.PlayLooping();
		soundFire = snd_fire.PlayLooping();
		while (firing) {
			
			Transform tf = flare.transform;
			// A random roll about the flare's right axis makes consecutive flashes look different.
			// With 0.05 seconds on and 0.05 seconds off, it flashes ten times a second.
			tf.RotateAround(tf.position, tf.right, Random.Range(0.0f, 360.0f));
			flare.renderer.enabled = true;
			flareLight.enabled = true;
			yield return new WaitForSeconds(0.05f);
			flare.renderer.enabled = false;
			flareLight.enabled = false;
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	public override void OnStopFire() {
		flare.renderer.enabled = false;
		flareLight.enabled = false;
		StopCoroutine("StartSpinup");
		snd_spin.CleanUp(soundSpin);
		snd_fire.CleanUp(soundFire);
		// firing is set as soon as the spin-up starts, so the spin-down sound plays only after
		// fire has begun, and a repeated stop stays silent.
		if (firing) {
			snd_spindown.PlayOnce();
		}
		firing = false;
	}
	void Trail(Vector3 pos) {
		MachineGunTrail.Create(shotQuad, transform.position, pos);
	}
	
	public override void OnHit(RaycastHit hit) {
		CharacterStatus cs = Utils.GetComponentInParents<CharacterStatus>(hit.transform);
		int damage = setting.damage;
		if (setting.damage == 0) {
			damage = 5;
			Debug.LogWarning("Weapon '"+this+"'s damage not set! Reverting to default damage: "+damage);
		}
		Instantiate(dustPrefab, hit.point, Quaternion.identity);
		// Characters take the damage directly as machine-gun damage and count as hits. Any other
		// surface gets a bullet hole from the cyclic spawner, parented to the hit collider so it
		// follows that object.
		if (cs != null) {
			MissionStats.BulletHit();
			cs.Damage((float)damage, DamageType.machinegun);
		} else {
			GameObject bulletHoleInstance = spawner.SpawnPrefab(bulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal) * bulletHolePrefab.transform.rotation);
			bulletHoleInstance.transform.parent = hit.collider.transform;
		}
		
		if (hit.rigidbody != null) {
			hit.rigidbody.AddForceAtPosition(Camera.main.transform.forward*100, hit.point);
		}
	
		Trail(hit.point);
	}
	
	public override void OnMiss(Vector3 pos) {
		Trail(pos);
	}
}
