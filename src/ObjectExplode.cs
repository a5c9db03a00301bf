/*
 * Runs a one-time explosion after a randomized delay. It spawns an optional damaging explosion,
 * effect prefabs parented to this object, and an optional replacement. It destroys itself when a
 * replacement exists or destroyOnExplode is set. The exploded flag makes repeated OnExplode calls
 * and Die messages do nothing.
 */
using UnityEngine;
using System.Collections;

public class ObjectExplode : MonoBehaviour {

	public bool destroyOnExplode;
	
	public float switchTime = 0.4f;
	public float randomVariation = 0.2f;
	public float explosionDamage = 40f;
	public float explosionRange = 8f;
	
	public GameObject destroyedPrefab;
	public GameObject explosionPrefab;
	public GameObject[] effectPrefabs;

	private ManagedClip snd_dummyDead;
	private float maxSoundDelay = 0.8f;
	private float minSoundDelay = 0.1f;
	private float pitchMin = 0.6f;
	private float pitchMax = 1.4f;

	private bool exploded;

	void Start() {
		snd_dummyDead = ManagedAudio.GetClip("dummydie");
	}
	
	public void OnExplode(){
		if(exploded) return;
		exploded = true;
		// Adds between 0 and randomVariation seconds only once, so 0.4 + 0.15 gives a 0.55 s wait.
		switchTime += Random.Range(0, randomVariation);
		StartCoroutine("Switch");
	}

	IEnumerator Switch(){
		yield return new WaitForSeconds(switchTime);

		//EXPLOSION
		if(explosionPrefab != null){
			GameObject explosionObj = (GameObject)Instantiate(explosionPrefab, transform.position, transform.rotation);
			// The explosion prefab must carry an Explosion component, which receives this object's
			// damage and range.
			Explosion e = explosionObj.GetComponent<Explosion>();
			e.damage = explosionDamage;
			e.range = explosionRange;
		}

		//SHOW EFFECT
		foreach(GameObject o in effectPrefabs){
			GameObject g = (GameObject)Instantiate(o, transform.position, transform.rotation);
			// Parenting makes the effects go away when this object is destroyed.
			g.transform.parent = gameObject.transform;
		}
		
		//SHOW REPLACEMENT
		if(destroyedPrefab != null){
			Instantiate(destroyedPrefab, transform.position, transform.rotation);
			Utils.SafeDestroy(gameObject);
		}
		
		if(destroyOnExplode && gameObject != null){
			Utils.SafeDestroy(gameObject);
		}
	}
	
	void Die(){
		if(exploded) return;
		OnExplode();
	}
	
	IEnumerator PlayBreakSound(){
		while(true){
			yield return new WaitForSeconds(Random.Range(minSoundDelay, maxSoundDelay));
			snd_dummyDead.PlayOnce(transform.position, snd_dummyDead.desiredVolume, Random.Range(pitchMin, pitchMax));
		}
	}
}
