/*
 * Applies an explosion's effects once, in Start. These are camera shake scaled by distance, a
 * sound, physics force, damage to characters in range, debris and an optional fading light.
 * Colliders within range are gathered once. If any of them is on the cover layer, targets with
 * cover-layer geometry between them and the centre are skipped. OverrideSound has to run before
 * Start to stop the random default sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Explosion : MonoBehaviour {
	public LayerMask ignoreLayers;
	public float range = 8.0f;
	public float physicsPower = 300.0f;
	public float damage = 20.0f;
	public float shakePower = 250.0f; //IME according to physics it should be between 1200 and 1800, however, I prefer this to be a bit small
	public float shakeMaxAmplitude = 2.0f; //Make this big to allow weaked explosions to make huge shake
	
	public float lightTime = 1.2f;
	public string coverLayerName = "Obstacle";
	public int numberOfDebris = 7;
	public string[] explosionSounds;
	public GameObject debrisPrefab;
	public Light pointLight;
	public bool reportHits;
	private string[] defaultSounds = {"explosiongeneric0","explosiongeneric1","explosiongeneric2","explosiongeneric3"};
	protected ManagedClip[] explosionClips;
	
	private bool soundOverride;
	
	// Use this for initialization
	void Start () {
		//Effect the camera shaking
		CameraShaker shaker = (CameraShaker)FindObjectOfType( typeof(CameraShaker) );
		if (shaker != null)
		{
			//Effect the camera shaking
			float amplitude = shakePower / Mathf.Pow((shaker.transform.position - transform.position).magnitude,1.5f);
			// Amplitude falls with distance to the power 1.5. With shakePower 250, a shaker 25
			// units away gets 250/125 = 2. Anything closer exceeds that and is capped at
			// shakeMaxAmplitude.
			shaker.Shake(Mathf.Min(shakeMaxAmplitude,amplitude));
		}
		
		// An empty sound list falls back to the four default clip names.
		if (explosionSounds.Length == 0)
			explosionSounds = defaultSounds;
		
		if (!soundOverride)
		{
			ManagedClip sfx = ManagedAudio.GetClip((string)Utils.PickRandom(explosionSounds));
			sfx.PlayOnce(gameObject);
		}

		Collider[] hits = Physics.OverlapSphere(transform.position,range);
		bool cover = false;
		// NameToLayer returns -1 for an unknown layer name, so then no hit counts as cover.
		int coverLayer = LayerMask.NameToLayer(coverLayerName);
		foreach (Collider hit in hits) {
			if (hit.gameObject.layer == coverLayer)
			{
				cover = true;
				break;
			}
		}
		
		List<CharacterStatus> hitEnemies = new List<CharacterStatus>();
		foreach (Collider hit in hits) {
			// The line test only runs when some cover collider was found. Cover colliders
			// themselves are never skipped by it.
			if (cover && hit.gameObject.layer != coverLayer &&
				Physics.Linecast(transform.position,hit.transform.position,Utils.GetLayer(coverLayer)))
				continue;
			
			if ( (Utils.GetLayer(hit.gameObject.layer)&ignoreLayers.value) != 0)
				continue;
	
			Rigidbody otherBody = hit.attachedRigidbody;
			
			if (otherBody != null) {
				otherBody.AddExplosionForce(physicsPower,transform.position,range,5.0f);
			}
			// Only hits closer than range/2.5 get OnExplode. With range 8 that is within 3.2
			// units.
			if (Vector3.Distance(transform.position,hit.transform.position) < range/2.5f)
				hit.transform.SendMessageUpwards("OnExplode",null,SendMessageOptions.DontRequireReceiver);

			CharacterStatus chrStatus = Utils.GetComponentInParents<CharacterStatus>(hit.transform);
			// A character with several colliders in range is damaged only once.
			if (chrStatus != null && !hitEnemies.Contains(chrStatus))
				hitEnemies.Add(chrStatus);
		}
		
		// At most one hit is reported per explosion, however many characters were hit.
		if (hitEnemies.Count > 0 && reportHits)
			MissionStats.BulletHit();
		
		foreach(CharacterStatus hitEnemy in hitEnemies)
		{
			hitEnemy.Damage(damage);
		}
		
		// Each debris piece gets a push of fixed strength in a random direction, plus a random
		// spin.
		for (int i=0; i<numberOfDebris; ++i) {
			GameObject debris = (GameObject)GameObject.Instantiate(debrisPrefab,transform.position,Quaternion.identity);
			debris.rigidbody.AddForce( Random.onUnitSphere * 700 );			
			debris.rigidbody.AddTorque( Random.onUnitSphere * 70 );
		}
		
		if (pointLight != null)
			StartCoroutine(LightIntensity());
	}
	
	public void OverrideSound(string soundid)
	{
		// An unknown sound id returns early without setting the flag, so Start still plays a
		// default sound.
		ManagedClip sfx = ManagedAudio.GetClip(soundid);
		if (sfx == null)
			return;
		
		sfx.PlayOnce(transform.position);
		soundOverride = true;
	}
	
	IEnumerator LightIntensity()
	{
		Timer timer = new Timer(lightTime);
		while(timer.time < lightTime)
		{
			// Intensity goes linearly from 1 at time 0 to 0 at lightTime. For example, 0.6 of 1.2
			// gives 0.5.
			pointLight.intensity = Mathf.Lerp(1,0,timer.time/lightTime);
			yield return 1;
		}
		// Forces the light fully off, since the last frame of the loop stops just short of 0.
		pointLight.intensity = 0;
	}
	
	void OnDrawGizmos () {
		Gizmos.color = Color.magenta;
	    Gizmos.DrawWireSphere(transform.position, range);
	}
}
