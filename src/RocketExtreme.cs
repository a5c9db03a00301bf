/*
 * Rocket variant that raycasts along its velocity each physics step. On the first hit, it plays a
 * targeting sound and explodes lookAheadTime seconds later. After a target is acquired it stops
 * raycasting, but it still updates lookAheadDistance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RocketExtreme : Rocket
{
	public LayerMask ignoreLayers;
	public float lookAheadTime = 0.3f;
	public string targetSoundID = "megarockettarget";
	private float lookAheadDistance;
	private ManagedClip targetSound;
	private Transform target;
	private Vector3 targetPosition;
	private Vector3 offset;
	private GameObject nearest;
	private bool targetAcquired;
	public override void Init(Collider[] src, LayerMask m)
	{
		targetSound = ManagedAudio.GetClip(targetSoundID);
		base.Init(src, m);
	}
	private void FixedUpdate()
	{
		// At 50 m/s and 0.3 s, this looks 15 m ahead.
		lookAheadDistance = rigidbody.velocity.magnitude * lookAheadTime;
		
		if(targetAcquired)
		{
			return;
		}
		Ray ray = new Ray(transform.position, rigidbody.velocity);
		RaycastHit hit;
		// The inverted mask makes the ray test every layer except ignoreLayers.
		bool hasHit = Physics.Raycast(ray, out hit, lookAheadDistance, ~ignoreLayers.value);
		
		if(hasHit)
		{
			targetAcquired = true;
			targetSound.PlayOnce(transform.position);
			StartCoroutine("ExplodeAfterSeconds");
		}
	}
	private IEnumerator ExplodeAfterSeconds()
	{
		yield return new WaitForSeconds(lookAheadTime);

		Explode();
	}
}
