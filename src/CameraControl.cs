using UnityEngine;
using System.Collections;		// Non generic IEnumerator

using System.Collections.Generic;	//  ...Generic variant.

/*
CameraControl.cs is our fancy camera controller for moving the camera 
around.
*/

/// <summary>
/// CameraControl is our camera scripting engine. Change camera scripts
/// by calling one of the CrossFadeTo or HardSwitchTo methods.
/// 
/// Protip: DON'T set the camera's angle in your individual camera scripts, or
/// things will go strange. Use the GetPositionAndLookVector method to get/set
/// the camera's position and look vector the way you want instead.
/// </summary>
public class CameraControl : MonoBehaviour {
	/// <summary>
	/// Curving type for fading between camera scripts. cubic = slow start,
	/// sqrt = fast start, linear = linear.
	/// </summary>
	public FadeType fadeType;
	
	/// <summary>
	/// The camera that is controlled by the control scripts. If this is
	/// null, the main camera is used.
	/// </summary>
	public Camera affectedCamera;
	
	/// <summary>
	/// Variable reflecting our current script being run.
	/// </summary>
	CameraScript currentCameraScript;
	
	/// <summary>
	/// All the additive cameras we're running.
	/// </summary>
	List<CameraScript> additiveCameras;
	
	/// <summary>
	/// The camera we're in the process of fading to, if any.
	/// </summary>
	CameraScript inFadingCameraScript;
	
	/// <summary>
	/// Our previous camera script.
	/// </summary>
	CameraScript previousCameraScript;
	
	/// <summary>
	/// Our current crossfade fragment. 0.0 means there's no fade happening.
	/// </summary>
	float currentCrossFadeFraction = 0.0f;
	
	/// <summary>
	/// The cached transform of the camera.
	/// </summary>
	Transform cachedTransform;
	
	/// <summary>
	/// If the scene starts with a camera script on the _camera, you can set it in
	/// the inspector here, and we grab it up and assign it off.
	/// </summary>
	public CameraBase startScript;
	
	/// <summary>
	/// Accessor function to figure out what our current camera script is.
	/// </summary>
	public CameraScript currentScript {
		get { return currentCameraScript; }
	}
	
	/// <summary>
	/// Setup().
	/// </summary>
	void Awake() {
		// initialize the variables so they don't refuse to work
		additiveCameras = new List<CameraScript>();
		
		// Assigned directly, so isActive is not set and previousCameraScript stays null.
		if(startScript != null) {
			// avoid the round trip here
			currentCameraScript = startScript;
		}
		
		// Lookup order is the inspector value, then a Camera on this object, then Camera.main.
		if (affectedCamera == null) {
			affectedCamera = GetComponent<Camera>();
		}
		
		if(affectedCamera == null) {
			affectedCamera = Camera.main;
		}
		
		if(affectedCamera == null) {
			throw new System.Exception("affectedCamera not set, no camera on gameObject and no MainCamera in the scene");
		}
		
		cachedTransform = affectedCamera.transform;
	}
	
	/// <summary>
	/// Stop any ongoing fades from happening.
	/// </summary>
	void StopFade() {
		// Stopping by name only affects coroutines started by name, which is why CrossFadeTo
		// starts CrossFade with a string.
		StopCoroutine("CrossFade");
		
		// isActive setting for client scripts
		if(inFadingCameraScript != null)
			inFadingCameraScript.isActive = false;
		
		inFadingCameraScript = null;
		currentCrossFadeFraction = 0.0f;
	}
	
	/// <summary>
	/// Immediately swap to a new control script.
	/// </summary>
	public void HardSwitchTo(CameraScript c) {
		StopFade();
		// Recorded so CrossFadeToPrevious can return here. c may be null, leaving the pose to
		// additive scripts alone.
		previousCameraScript = currentCameraScript;
		
		// eject the one in there
		if(currentCameraScript != null) {
			currentCameraScript.isActive = false;
		}
		
		currentCameraScript = c;
		
		// initiate the new one
		if(currentCameraScript != null) {
			currentCameraScript.isActive = true;
		}
	}
	
	/// <summary>
	/// Add an additive camera script to our list.
	/// </summary>
	public void AddAdditiveCamera(CameraScript c) {
		additiveCameras.Add (c);
	}
	
	/// <summary>
	/// Remove an additive camera script from our list.
	/// </summary>
	public void RemoveAdditiveCamera(CameraScript c) {
		additiveCameras.Remove (c);
	}
	
	/// <summary>
	/// Crossfade to a new control script over the given duration.
	/// </summary>
	public Coroutine CrossFadeTo(CameraScript c, float duration) {
		// kill running fades before starting a new one.
		StopFade();
		
		previousCameraScript = currentCameraScript;
		inFadingCameraScript = c;
		
		return StartCoroutine("CrossFade", duration);
	}
	
	/// <summary>
	/// Crossfade to the last camera script we had.
	/// </summary>
	public Coroutine CrossFadeToPrevious(float duration) {
		return CrossFadeTo(previousCameraScript, duration);
	}
	
	/// <summary>
	/// Get our curve amount at num.
	/// </summary>
	float Smooth(float num) {
		// Input runs from 0 to 1. At 0.5, cubic gives 0.25, sqrt about 0.71 and linear 0.5.
		// Unknown values fall through to linear.
		switch(fadeType) {
		case FadeType.cubic:
			return num * num;
		case FadeType.sqrt:
			return Mathf.Sqrt(num);
		default:
		case FadeType.linear:
			return num;
		}
	}
	
	IEnumerator CrossFade(float duration) {
		Timer t = new Timer(duration);
		
		while(!t.expired) {
			currentCrossFadeFraction = Smooth(t.progress);
			
			yield return null;
		}
		
		// hand over to the faded-in script
		HardSwitchTo(inFadingCameraScript);
		
		yield break;
	}
	
	/// <summary>
	/// Runs after all Update calls, so scripts see this frame's positions. It starts from the
	/// camera's current pose, which scripts may leave unchanged.
	/// </summary>
	void LateUpdate() {
		// find current position
		Vector3 pos = cachedTransform.position;
		
		Vector3 fwd = cachedTransform.forward;
		
		// begin compositing
		if (currentCrossFadeFraction == 0.0f) {
			// Quick version: no fading
			if(currentCameraScript != null) {
				currentCameraScript.GetPositionAndLookVector(ref pos, ref fwd);
			}
		} else {
			// Both scripts start from the same pose, so a null script contributes the unchanged
			// camera pose. A fraction of 0.25 weights the result 75/25 toward the current script.
			Vector3 newPos = pos;
			Vector3 newFwd = fwd;
			
			// real cross fade, get values from both scripts.
			if(currentCameraScript != null) {
				currentCameraScript.GetPositionAndLookVector(ref pos, ref fwd);
			}
			
			if(inFadingCameraScript != null) {
				inFadingCameraScript.GetPositionAndLookVector(ref newPos, ref newFwd);
			}
			
			// lerp between to fade
			pos = Vector3.Lerp(pos, newPos, currentCrossFadeFraction);
			fwd = Vector3.Lerp(fwd, newFwd, currentCrossFadeFraction);
		}
		
		// apply any additive cameras
		foreach(CameraScript additiveScript in additiveCameras) {
			Vector3 addPos = pos;
			Vector3 addFwd = fwd;

			additiveScript.GetPositionAndLookVector(ref addPos, ref addFwd);

			// Adding addPos - pos leaves pos equal to addPos, so additive scripts are chained in
			// list order, each taking the previous result as its input.
			pos += addPos - pos;
			fwd += addFwd - fwd;
		}
		
		// set camera to the correct pos/rot
		cachedTransform.position = pos;
		
		// little bit of protection here
		if(fwd.magnitude != 0) {
			cachedTransform.forward = fwd;
		}
	}
}
