/*
 * Pushes this rigidbody toward the object tagged Player while it is within activationDistance,
 * plays one of two impact clips on hard hits, and on Die spawns the explosion prefab and removes
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class AISpikeBall : MonoBehaviour {
	
	public GameObject explosion;
	public float activationDistance = 50;
	
	Transform player;
	
	Transform me;
	Rigidbody rigid;
	
	public float force = 50;
	
	List<ManagedClip> impactSounds;
	
	void Start ()
	{
		rigid = rigidbody;
		me =transform;
		
		player = GameObject.FindWithTag("Player").transform;
		impactSounds = new List<ManagedClip>();
		impactSounds.Add(ManagedAudio.GetClip("impactmelee")); 
		impactSounds.Add(ManagedAudio.GetClip("impactmelee2"));
	}
	
	void Die()
	{
		Instantiate(explosion, me.position, Quaternion.identity);
		Utils.SafeDestroy(gameObject);
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if(collision.relativeVelocity.magnitude > 5)
		{
			Vector3 hitSpot = collision.contacts[0].point;
			((ManagedClip)Utils.PickRandom(impactSounds.ToArray())).PlayOnce(hitSpot);
		}
	}
	
	void FixedUpdate()
	{
		Vector3 toPlayer = player.position-me.position;
		float dx = toPlayer.magnitude;
		
		if(dx < activationDistance)
		{
			// Dividing by the distance normalises the direction, so the push has the same
			// strength, force, at any range inside activationDistance.
			rigid.AddForce(toPlayer/dx*force);
		}
		
	}

}
