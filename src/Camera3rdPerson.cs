/*
 * Orbits the camera around a target each frame: mouse X swings its heading about world up, mouse Y
 * raises or lowers the focus point within limits, and the scroll wheel blends between near and far
 * offsets.
 */
using UnityEngine;

public class Camera3rdPerson : MonoBehaviour
{
	public const float mouseTurnSpeed = 450.0f;
	
	public Transform target;	
	public Vector3 nearRange;
	public Vector3 farRange;
	float zoom;
	float focusOffset;
	public float focusOffsetLow;
	public float focusOffsetHigh;
	public float zoomSpeed;
	public bool allowZoom;

	Vector3 CalculatePosition()
	{
		// A zoom of 0 gives nearRange and 1 gives farRange; x offsets sideways, z along the level
		// heading and y upward.
		Vector3 p = Vector3.Lerp(nearRange, farRange, zoom);
		Vector3 fwd = Quaternion.Euler(0,Input.GetAxis("Mouse X")*mouseTurnSpeed*Time.deltaTime,0)*transform.forward;
		fwd.y = 0.0f;
		fwd.Normalize();
		
		Vector3 pos = target.position + transform.right*p.x;
		pos += fwd*p.z;
		pos += Vector3.up*p.y;
		return pos;
	}
	
	Vector3 CalculateLookDirection()
	{
		Vector3 p = Vector3.Lerp(nearRange, farRange, zoom);
		Vector3 pos = target.position + transform.right*p.x;
		Vector3 focus = pos + focusOffset*Vector3.up;
		
		return focus-transform.position;
	}

	void LateUpdate ()
	{
		transform.position = CalculatePosition();
		// Position must be set first, because the look direction is measured from the new
		// transform.position.
		transform.forward = CalculateLookDirection();
	}
	
	void Update ()
	{
		if(allowZoom)
		{
			zoom -= Input.GetAxis("Mouse ScrollWheel")*Time.deltaTime*zoomSpeed;
			zoom = Mathf.Clamp01(zoom);
		}
		
		focusOffset = Mathf.Clamp(focusOffset+Input.GetAxis("Mouse Y")*45.0f*Time.deltaTime, focusOffsetLow, focusOffsetHigh);
	}
}
