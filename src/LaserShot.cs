/*
 * Fires a laser whose hits damage by message, mark the surface with a fading decal and push
 * rigidbodies. Every hit or miss shakes the camera according to distance and shows a short beam
 * with a flash, a light and a random fire sound. Preparing a shot plays a spin-up sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserShot : Weapon {

	public GameObject dustPrefab;
	public GameObject decalPrefab;
	public GameObject shotQuad;
	public float decalSpawnDistance = 2.0f;
	List<ManagedClip> fireSounds;
	ManagedClip chargeSound;
	public Renderer flare;
	public Light flareLight;
	CyclicPrefabSpawner spawner;
	CameraShaker shaker;
	bool firing;
	
	public override void OnDeactivate() {
		if (firing) {
			OnStopFire();
		}
	}

	public override void OnPrepareShot() {
		chargeSound.PlayOnce(transform.position);
	}

	void Start () {
		shaker = (CameraShaker)FindObjectOfType(typeof(CameraShaker));
		spawner = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
		// Sets the spawner's maximum for decals to 15 and turns on its respawn message, which
		// LaserDecal answers by replaying its fade-in.
		spawner.SetMaximum(decalPrefab, 15);
		spawner.SetRespawnMessage(decalPrefab, true);
		// The flare and light stay hidden until a shot's beam turns them on briefly.
		flare.enabled = false;
		flareLight.enabled = false;
		
		chargeSound = ManagedAudio.GetClip("laserspinup");
		fireSounds = new List<ManagedClip>();
		fireSounds.Add(ManagedAudio.GetClip("lasergunfire1"));
		fireSounds.Add(ManagedAudio.GetClip("lasergunfire2"));
		_hitSounds = new List<ManagedClip>();
		_hitSounds.Add(ManagedAudio.GetClip("impactstone1"));
		_hitSounds.Add(ManagedAudio.GetClip("impactstone2"));
		_hitSounds.Add(ManagedAudio.GetClip("impactstone3"));
	}
	
	void Trail(Vector3 pos) {
		if (shaker != null) {
			// Shake falls with the square root of the distance to the shaker and is capped at 2.
			// At 4 units it is 0.5, and at 0.16 units the value 2.5 is cut to 2.
			float shakeAmount = 1.0f/Mathf.Pow((shaker.transform.position - transform.position).magnitude, 0.5f);
			shaker.Shake(Mathf.Min(2.0f, shakeAmount));
		}
		StartCoroutine("MakeBeam", pos);
	}
	
	List<ManagedClip> _hitSounds;
	
	IEnumerator MakeBeam(Vector3 pos) {
		flare.renderer.enabled = true;
		flareLight.enabled = true;
		var fireSound = Utils.PickRandom(fireSounds);
		fireSound.PlayOnce(transform.position);
		ParticleBeam.Create(shotQuad, transform.position, pos);
		// The muzzle flash and light stay on for 0.15 seconds per shot.
		yield return new WaitForSeconds(0.15f);
		flare.renderer.enabled = false;
		flareLight.enabled = false;
	}
	
	public override void OnHit(RaycastHit hit) {
		CharacterStatus cs = Utils.GetComponentInParents<CharacterStatus>(hit.transform);
		int damage = setting.damage;
		// A damage setting of zero is treated as unset and falls back to 5, with a warning.
		if (setting.damage == 0) {
			damage = 5;
			Debug.LogWarning("Weapon '"+this+"'s damage not set! Reverting to default damage: "+damage);
		}
		// Damage is sent up the hit object's parents by message, so objects with no Damage
		// receiver are unaffected. cs only decides whether the hit counts in mission stats.
		hit.transform.SendMessageUpwards("Damage", damage, SendMessageOptions.DontRequireReceiver);
		if (cs != null) {
			MissionStats.BulletHit();
		}
		Instantiate(dustPrefab, hit.point, Quaternion.identity);
	
		// The decal starts decalSpawnDistance out along the surface normal, facing into the
		// surface. Parenting it to the hit collider keeps it attached if that object moves.
		GameObject decalInstance = spawner.SpawnPrefab(decalPrefab, 
			                hit.point + hit.normal*decalSpawnDistance, 
			                Quaternion.LookRotation(-hit.normal) * decalPrefab.transform.rotation);
		decalInstance.transform.parent = hit.collider.transform;
		
		if (hit.rigidbody != null) {
			// Hit rigidbodies are pushed along the camera's view direction, not along the shot's
			// path.
			hit.rigidbody.AddForceAtPosition(Camera.main.transform.forward*100, hit.point);
		}
		
		Trail(hit.point);
	}
	
	public override void OnMiss(Vector3 pos) {
		Trail(pos);
	}
}
