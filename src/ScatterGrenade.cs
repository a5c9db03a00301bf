/*
 * Grenade that waits raycastAfter seconds, then checks each physics step whether one step of
 * travel from the primer hits anything outside ignoreLayers. Explode plays a sound, spawns one
 * explosion and scatterCount fragments fanned evenly around the vertical axis, launches each at
 * launchSpeed, and destroys the grenade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScatterGrenade : MonoBehaviour
{
	public LayerMask ignoreLayers;
	public float raycastAfter = 0.1f;
	public Transform primer;
	public GameObject fragmentPrefab;
	public GameObject explosionPrefab;
	public float launchSpeed;
	public int scatterCount;
	private Vector3[] velocities;
	private bool hasExploded;
	private ManagedClip snd_fragment;
	private void Start()
	{
		snd_fragment = ManagedAudio.GetClip("scatterbombsplit");
		velocities = new Vector3[scatterCount];
		for(int i = 0; i < scatterCount; i++)
		{
			// With 4 fragments the yaw steps are 0, 90, 180 and 270 degrees. Each direction is
			// tilted up by adding half of up before normalizing.
			velocities[i] = (Quaternion.Euler(0, 360f * i / scatterCount, 0) * Vector3.forward + Vector3.up * 0.5f).normalized;
		}
		StartCoroutine("StartRaycast");
	}
	private bool startRaycast;
	private IEnumerator StartRaycast()
	{
		yield return new WaitForSeconds(raycastAfter);
		startRaycast = true;
	}
	private float lookAheadDistance;
	private void FixedUpdate()
	{
		// The grenade is turned to face along its velocity every step, even before raycasting
		// starts.
		transform.rotation = Quaternion.LookRotation(rigidbody.velocity);
		if(!startRaycast)
		{
			return;
		}
		lookAheadDistance = rigidbody.velocity.magnitude * Time.deltaTime;
		Ray ray = new Ray(primer.position, rigidbody.velocity * Time.deltaTime);
		RaycastHit hit;
		bool hasHit = Physics.Raycast(ray, out hit, lookAheadDistance, ~ignoreLayers.value);
		if(hasHit)
		{
			Explode();
		}
	}
	private void Explode()
	{
		if(hasExploded)
		{
			return;
		}
		hasExploded = true;
		StopCoroutine("StartRaycast");
		startRaycast = false;
		snd_fragment.PlayOnce(transform.position);
		Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		for(int i = 0; i < scatterCount; i++)
		{
			// Each fragment starts one unit out along its direction and one unit above the
			// grenade.
			GameObject fragment = (GameObject)Instantiate(fragmentPrefab, transform.position + velocities[i] + Vector3.up, Quaternion.identity);
			fragment.rigidbody.velocity = velocities[i] * launchSpeed;
		}
		Utils.SafeDestroy(gameObject);
	}
}
