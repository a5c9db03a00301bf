/*
 * Steers a rocket by force toward a moving target or a fixed point, and can pick the nearest
 * living enemy by itself after a delay. Steering stays off until Init runs. Both SetTarget
 * overloads run Init, and a self-acquired enemy goes back through SetTarget.
 */
using UnityEngine;
using System.Collections;

public class HeatSeekingRocket : Rocket {

	public float power;
	public float seekerRange = 50;
	public float stabilizeFraction = 0.6f;
	public float selfAcquireTime = 1.0f;
	public float selfAcquireRange = 5.0f;
	Transform target;
	Vector3 targetPosition;
	Vector3 offset;
	GameObject nearest;
	bool lookForTarget;
	bool block = true; //block until target acquired

	/// <summary>
	/// Clearing block here is what lets FixedUpdate start applying steering forces.
	/// </summary>
	public override void Init(Collider[] src, LayerMask m) {
		base.Init(src, m);
		block = false;
	}
 
	public void SetTarget(Collider[] src, Transform t, Vector3 point, LayerMask m) {
		target = t;
		// Keeping the aim point as an offset from the target makes it follow the target as it
		// moves.
		offset = point - t.position;
		Init(src, m);
	}
	
	public void SetTarget(Collider[] src, Vector3 pos, LayerMask m) {
		targetPosition = pos;
		Init(src, m);
		StartCoroutine("FindTarget", selfAcquireTime);
	}
	
	IEnumerator FindTarget(float delay) {
		yield return new WaitForSeconds(delay);
		lookForTarget = true;
	}

void AcquireNearestTarget() {
		var enemies = GameObject.FindGameObjectsWithTag("Enemy");
		if (enemies.Length == 0) {
		return;
		} 
		// Starting from selfAcquireRange means only enemies strictly nearer than it qualify. With
		// a range of 5, an enemy at exactly 5.0 is skipped.
		float closest = selfAcquireRange;
		foreach (GameObject enemy in enemies) {
		CharacterStatus cs = enemy.GetComponentInChildren<CharacterStatus>();
		if (cs == null || cs.statusMode == StatusMode.dead) {
			continue;
		}
		float dist = Vector3.Distance(transform.position, enemy.transform.position);
		if (dist < closest) {
			nearest = enemy;
			closest = dist;
		}
	}
		if (nearest != null) {
			SetTarget(_src, nearest.transform, nearest.transform.position, mask);
		}
}
 
	void FixedUpdate () {
		// The target is searched for every physics step until one is set, once the FindTarget
		// delay has passed.
		if (target == null && lookForTarget) {
				AcquireNearestTarget();
		} 
		
		if (target != null) {
			targetPosition = target.position + offset;
		}
		
		if (block) {
			return;
		}
		
		
			Vector3 curVelocity = rigidbody.velocity;
			Vector3 toTarget = targetPosition - rigidbody.position;
			float distance = toTarget.magnitude;
			Vector3 unitVelocityToTarget = toTarget/distance;
			// This is the part of the velocity that is sideways to the target line. Subtracting a
			// fraction of it damps circling around the target.
			Vector3 unitVelocityNotToTarget = curVelocity - Vector3.Project(curVelocity, unitVelocityToTarget);
		
			// Steering fades linearly with distance. At 10 units of a 50 seekerRange it is 0.8,
			// and at 50 or beyond no force is applied.
			float effectiveness = 1-Mathf.Clamp01(distance/seekerRange);
		
			rigidbody.AddForce((unitVelocityToTarget * power - unitVelocityNotToTarget * stabilizeFraction) * effectiveness);
		
		if (curVelocity.magnitude > 0) {
			transform.rotation = Quaternion.LookRotation(curVelocity);
		}
	}
}
