using UnityEngine;
using System.Collections;		// Non generic IEnumerator

using System.Collections.Generic;	//  ...Generic variant.

/// <summary>
/// A simple script which uses two animated objects to fly the camera around.
/// </summary>
public class CameraFollowAnimation : CameraBase {
	/// <summary>
	/// The camera bone, which provides the position component to 
	/// GetPositionAndLookVector.
	/// </summary>
	public Transform cameraNode;
	
	/// <summary>
	/// The target bone, which provides the fwd component to 
	/// GetPositionAndLookVector.
	/// </summary>
	public Transform targetNode;
	
    /// <summary>
    /// Returns the look position and vector based on the cameraNode and
    /// targetNode objects.
    /// </summary>
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd) {
		pos = cameraNode.position;
		// Not normalised, so its length is the distance between the nodes. Coincident nodes give a
		// zero vector, which CameraControl does not apply as a facing. Both nodes must be
		// assigned.
		fwd = targetNode.position - cameraNode.position;
	}
}
