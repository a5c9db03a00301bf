/*
 * Points a HUD compass needle at the current waypoint. Waypoints register themselves here; Start
 * picks the first registered one if none is current. Each physics step the needle turns toward
 * that waypoint on the horizontal plane, relative to the main camera's yaw. Show and Hide run a
 * fade on a private alpha, which OnGUI writes into every renderer's material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class NavigationSystem : MonoBehaviour {
	private GameObject compassNeedle;
	private List<NavigationWaypoint> waypoints;
	private NavigationWaypoint currentWaypoint;
	private float distanceToTarget;
	private float angleToTarget;
	private float _compassAlpha;
	private Vector2 toDest;
	/// <summary>
	/// True for one second after a waypoint is set, so FixedUpdate eases the needle instead of
	/// snapping it.
	/// </summary>
	private bool toNew;
	public int depth = 3;
	private Camera compassCam;
	private Renderer[] renderers;

	public float compassAlpha = 1;

	private void Awake() {
		// Sets this object's camera draw order, so the compass draws after cameras of lower depth.
		camera.depth = (float)depth;
		compassNeedle = GameObject.FindWithTag("Compass");
		waypoints = new List<NavigationWaypoint>();
		compassCam = this.GetComponent<Camera>();

		renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			r.enabled = false;
		}
	}
	
	private IEnumerator Start() {
		while (Initializer.Instance == null) {
			yield return null;
		}

		foreach (Renderer r in renderers) {
			r.enabled = true;
		}

		if (currentWaypoint == null) {
			Debug.LogWarning("No active waypoint set!!!");
			if (waypoints.Count > 0) {
				SetCurrentWaypoint(waypoints[0]);
				ShowCurrentWaypoint();
			}
			//don't have an active waypoint, so exit
			yield break; 
		}
	}

	public void ShowCurrentWaypoint() {
		if (currentWaypoint == null) {
			return;
		}

		gameObject.SetActive(true);
		StopCoroutine("FadeCompass");
		StartCoroutine("FadeCompass", compassAlpha);
	}

	public void HideCurrentWaypoint() {
		StopCoroutine("FadeCompass");
		StartCoroutine("FadeCompass", 0f);
	}

	private IEnumerator FadeCompass(float targetAlpha) {
		float smoothness = 0.05f;
		// Moves 2 units per second, so 0 to 1 takes about half a second. It stops within 0.05 of
		// the target, so the alpha can settle just short of it.
		while(Mathf.Abs(_compassAlpha - targetAlpha) > smoothness) {
			_compassAlpha = Mathf.MoveTowards(_compassAlpha, targetAlpha, Time.deltaTime * 2);
			yield return null;
		}
		// Activation changes half a second after the fade settles, so a fade to 0 deactivates the
		// object; a later fade, stopping this one by name, cancels a pending change.
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(targetAlpha > 0);
	}
	
	public void Register(NavigationWaypoint wp) {
		waypoints.Add(wp);
	}

	public void SetCurrentWaypoint(NavigationWaypoint waypoint) {
		currentWaypoint = waypoint;

		//setting a new waypoint, so we need to slerp towards it
		if (currentWaypoint != null) StartCoroutine("SlerpToNew");
	}

	private IEnumerator SlerpToNew() {
		toNew = true;
		yield return new WaitForSeconds(1);
		toNew = false;
	}

	private void FixedUpdate() {
		if (currentWaypoint == null) {
			return;
		}

		Vector3 p1 = Camera.main.transform.position;
		Vector3 p2 = currentWaypoint.transform.position;
		Vector3 toDest = Utils.FlattenY(p2-p1);

		//negate the camera's orbiting			
		float angleDifference = -Camera.main.transform.rotation.eulerAngles.y;
		// Rotating by the negated camera yaw puts the direction in camera space. For example, with
		// camera yaw 90 and the target due east, the vector becomes forward.
		toDest = Quaternion.Euler(0, angleDifference, 0)*toDest;
		if (compassNeedle != null) {
			toDest.Normalize();
			if (!toNew) compassNeedle.transform.rotation = Quaternion.LookRotation(toDest);
			else compassNeedle.transform.rotation = Quaternion.Slerp(compassNeedle.transform.rotation, Quaternion.LookRotation(toDest), Time.deltaTime * 3);
		}	
	}

	private void OnGUI() {
		foreach (Renderer r in renderers) {
			Color c = r.material.color;
			c.a = _compassAlpha;
			r.material.color = c;
		}
		Rect rect = Master2D.Rectangle("COMPASSBG");
		// GUI rects measure y from the top and pixelRect from the bottom, so the rectangle is
		// flipped vertically.
		rect.y = Screen.height - (rect.y + rect.height);
		compassCam.pixelRect = rect;
	}
}
