/*
 * Hides its own renderers at start. Once activated, it waits startDelay, deactivates gate and
 * pushes each listed rigidbody with one force applied at a shared point.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CarSlide : ActivatedObject {
	public GameObject gate;
	public float startDelay;
	
	public Rigidbody [] rigidBodies;
	public float power = 1;
	public Vector3 forcePosition = Vector3.zero;
	public Vector3 forceDirection = Vector3.zero;
	// Use this for initialization
	void Start () {
		var renderers = GetComponentsInChildren<Renderer>();
		foreach(var r in renderers) {
			r.enabled = false;
		}
	}
	
	protected override void Initialize() {
	}
	
	protected override void OnActivate() {
		StartCoroutine("PushDelay");
	}
	
	IEnumerator PushDelay() {
		yield return new WaitForSeconds(startDelay);
		gate.active = false;
		
		// forceDirection is rotated into world space, but forcePosition is added unrotated, as a
		// world offset.
		var force = transform.TransformDirection(forceDirection * power); 
		var position = transform.position + forcePosition;
		
		foreach(var rb in rigidBodies) {
			// Empty slots in rigidBodies are skipped.
			if(rb != null) {
				rb.AddForceAtPosition(force, position);
			}
		}
	}
	
	protected override void OnDeactivate() {
	}
	
	void OnDrawGizmos() {
		var f = transform.position + forcePosition;
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(f, transform.TransformDirection(forceDirection));
		var d = transform.TransformDirection(forceDirection);
		Gizmos.color = Color.green;
		// The green line's length is 0.005 of power times the direction's length.
		Gizmos.DrawLine(f, f + d * 0.005f * power);
	}
}
