using UnityEngine;
using System.Collections;		// Non generic IEnumerator

using System.Collections.Generic;	//  ...Generic variant.

/// <summary>
/// The base class for all camera scripts, handling some of the small things
/// to reduce code duplication.
/// </summary>
public abstract class CameraBase  : MonoBehaviour, CameraScript {
	/// <summary>
	/// Internal flag for being active or not.
	/// </summary>
	bool _isActive;
	
	/// <summary>
	/// Are we active in the eyes of a CameraControl?
	/// </summary>
	public bool isActive {
		// Only a flag set by CameraControl. Nothing here acts on it, and CameraControl samples
		// scripts whatever its value.
		get { return _isActive; }
		set { _isActive = value; }
	}
	
	/// <summary>
	/// Grab the name of our game object and this object type sorta
	/// concatenated to make a nice name.
	/// </summary>
	public string debugName {
		// Combines the object name with the runtime type, as in "Cam: CameraFixedSpot".
		get { return this.name + ": " + this.GetType(); }
	}
	
	/// <summary>
	/// Fills in the camera position and look vector.
	/// </summary>
	public abstract void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward);
}
