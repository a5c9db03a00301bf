/*
 * Each LateUpdate, passes the camera's current position and look vector to script and applies what
 * it returns.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	public CameraScript script;
	
	void LateUpdate () {
		if(script != null)
		{
			Vector3 pos = transform.position;
			Vector3 forward = transform.forward;

			script.GetPositionAndLookVector(ref pos, ref forward);
			transform.forward = forward;
			transform.position = pos;
		}
	}
}
