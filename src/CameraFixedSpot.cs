using UnityEngine;
using System.Collections;		// Non generic IEnumerator

using System.Collections.Generic;	//  ...Generic variant.

/// <summary>
/// A basic camera object that uses a game object to define the position and
/// rotation.  Use this to get a nice stately camera that's always parked 
/// somewhere.
/// </summary>
public class CameraFixedSpot : CameraBase {
	/// <summary>
	/// The position it's sat at.
	/// </summary>
	Vector3 pos;
	
	/// <summary>
	/// The direction it's oriented at.
	/// </summary>
	Vector3 fwd;
	
	/// <summary>
	/// Sets up the position and fwd from the object it's attached to.
	/// </summary>
	void Awake() {
		// The pose is captured once. Moving or rotating this object afterwards has no effect on
		// the camera.
		pos = transform.position;
		fwd = transform.forward;
	}
		
	/// <summary>
	/// An overridden function to return the simple static position and
	/// fwd.
	/// </summary>
	public override void GetPositionAndLookVector(ref Vector3 p, ref Vector3 f) {
		// Both inputs are overwritten, so the camera's incoming pose is ignored.
		p = pos;
		f = fwd;
	}
}
