/*
 * Keeps the camera on a curve, easing toward the curve point nearest the player, and aims at the
 * player while limiting how steeply it looks down.
 */
using UnityEngine;

public class CameraFollowSpline : CameraBase
{
	public Transform player;
	public CurveObject curve;
	public Vector3 currentPos;
	public float followSpeed = 5.0f;
	
	public float minimumAngle = -0.4f;
	public float maxDelta  = 0.5f;

	void Start()
	{
		float a;
		float b;

		currentPos = curve.curve.ClosestPointOnCurve(player.position, 15, out a, out b);
	}
	
	public override void GetPositionAndLookVector (ref Vector3 pos, ref Vector3 forward)
	{
		float a;
		float b;
		Vector3 target = curve.curve.ClosestPointOnCurve(player.position, 15, out a, out b);
		Vector3 next = Vector3.Lerp(currentPos, target, Time.deltaTime*followSpeed);
		Vector3 delta = next - currentPos;
		float dist = delta.magnitude;
		// Caps each step: if next lies 2 units away and maxDelta is 0.5, uclamp is 0.25, so the
		// camera moves 0.5 units.
		float uclamp = Mathf.Clamp01(maxDelta/dist);
		currentPos = Vector3.Lerp(currentPos, next, uclamp);

		pos = currentPos;
		forward = (player.position - pos).normalized;
		float d = Vector3.Dot (forward, Vector3.up);
		// When the aim is too steep downward, it is blended from level toward the aim; a d of -0.8
		// gives a t of 0.5.
		if(d < minimumAngle) 
		{
			var horiz = forward;
			horiz.y = 0.0f;
			horiz = horiz.normalized;
			forward = Vector3.Slerp(horiz, forward, minimumAngle/d);
		}
	}
}
