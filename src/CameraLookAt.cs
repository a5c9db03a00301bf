/*
 * Turns the incoming look vector toward the target without moving the camera.
 */
using UnityEngine;

public class CameraLookAt : CameraBase {

	public float speed = 2.0f; 
	public Transform target;
	
	public override void GetPositionAndLookVector (ref Vector3 p, ref Vector3 f)
	{
		f = Vector3.Slerp(f, target.position - p, speed);
	}
}
