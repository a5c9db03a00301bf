/*
 * Supplies a third-person view whose heading follows mouse X but stays within maxAngleFromTarget
 * of the player's facing. A trigger box kept at the unobstructed camera spot and stretched along
 * its view reports obstructions. The camera then slides toward obstructRange, and returns to
 * nearRange when the view clears. The obstruct factor, 1 at nearRange and 0 at obstructRange,
 * blends both position and aim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Camera3rdPersonRestricted : CameraBase
{
	public const float mouseTurnSpeed = 450.0f;
	
	Transform target;
	public Vector3 obstructRange;
	public Vector3 nearRange;
	public float focusOffsetLow;
	public float focusOffsetHigh;
	public float boxSize = 2.0f;
	public float maxAngleFromTarget = 45.0f;
	public float zoomSpeed = 5.0f;
	public bool allowZoom = true;
	public LayerMask boxLayer;
	public LayerMask boxIgnoreLayers;
	public float obstructDuration = 0.5f;

	float focusOffset;

	float obstruct;

	void Start()
	{
		target = GameObject.FindWithTag("Player").transform;
		obstruct = 1.0f;


		// Colliders on the player and under Terrain-tagged roots are excluded from the box, so
		// they never count as obstructions.
		List<Collider> ignore = new List<Collider>(target.GetComponentsInChildren<Collider>());
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("Terrain"))
			ignore.AddRange(go.transform.root.GetComponentsInChildren<Collider>());


		depth = Mathf.Abs(nearRange.z - obstructRange.z);
		// Box depth spans the z gap between both ranges, and its height is divided by aspect, so
		// boxSize 2 at 16:9 gives 2 by 1.125.
		box = CameraCollisionBox.Create(boxLayer, boxIgnoreLayers, new Vector3(0,0,depth*0.5f), new Vector3(boxSize,boxSize/camera.aspect,depth), gameObject, ignore);
		box.transform.position = transform.position;
		box.transform.forward = transform.forward;
	}

	Vector3 CalculateForward()
	{
		Vector3 fwd = Quaternion.Euler(0,Input.GetAxis("Mouse X")*mouseTurnSpeed*Time.deltaTime,0)*transform.forward;
		fwd.y = target.forward.y;
		float deltaAngle = Vector3.Angle(fwd, target.forward);
		if(deltaAngle > maxAngleFromTarget)
		{
			// Pulls the heading back to the limit: a 60 degree swing with a 45 degree limit slerps
			// 0.75 of the way from the player's forward.
			fwd = Vector3.Slerp(target.forward, fwd, maxAngleFromTarget/deltaAngle);
		}
		fwd.y = 0.0f;
		fwd.Normalize();
		return fwd;
	}

	Vector3 CalculatePosition(Vector3 fwd, Vector3 range)
	{
		Vector3 pos = target.position + transform.right*range.x;
		pos += fwd*range.z;
		pos += Vector3.up*range.y;
		return pos;
	}

	Vector3 CalculateLookDirection(Vector3 fwd, Vector3 range)
	{
		range.x = 0.0f; // just in case
		range = CalculatePosition(fwd, range);
		Vector3 focus = target.position + focusOffset*Vector3.up;
		
		return focus-range;
	}

	void OnViewCompromised()
	{
		// Coroutines are stopped by name so the two never run together; that works only because
		// they are also started by name.
		StopCoroutine("MoveOut");
		StartCoroutine("MoveIn");
	}

	void OnViewCleared()
	{
		StopCoroutine("MoveIn");
		StartCoroutine("MoveOut");
	}

	IEnumerator MoveIn()
	{
		float startTime = Time.time;
		// Duration scales with the distance left, keeping the speed constant: obstruct 0.4 with
		// obstructDuration 0.5 takes 0.2 seconds.
		float duration = obstruct*obstructDuration;
		float initialOb = obstruct;

		while(Time.time - startTime < duration)
		{
			obstruct = Mathf.Lerp(initialOb, 0.0f, (Time.time-startTime)/duration);
			yield return null;
		}
		obstruct = 0.0f;
	}

	IEnumerator MoveOut()
	{
		float startTime = Time.time;
		float duration = (1.0f-obstruct)*obstructDuration;
		float initialOb = obstruct;
		
		while(Time.time - startTime < duration)
		{
			obstruct = Mathf.Lerp(initialOb, 1.0f, (Time.time-startTime)/duration);
			yield return null;
		}
		obstruct = 1.0f;
	}

	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward)
	{
			
		Vector3 fwd = CalculateForward();

		Vector3 p = CalculatePosition(fwd,nearRange);
		Vector3 op = CalculatePosition(fwd, obstructRange);

		pos = Vector3.Lerp(op, p, obstruct);
		forward = CalculateLookDirection(fwd, Vector3.Lerp(obstructRange, nearRange, obstruct));

		// The box stays at the unobstructed spot, so it can tell when that view clears.
		box.transform.position = p;
		box.transform.forward = CalculateLookDirection(fwd, nearRange);
	}

	void Update ()
	{
		focusOffset = Mathf.Clamp(focusOffset+Input.GetAxis("Mouse Y")*45.0f*Time.deltaTime, focusOffsetLow, focusOffsetHigh);
	}

	float depth;
	CameraCollisionBox box;
	int inCount;
}
