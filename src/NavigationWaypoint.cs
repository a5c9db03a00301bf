/*
 * Marks a point for the compass. On Start it registers with each NavigationSystem on a HUD-tagged
 * object, and it can make itself current in the last one found. The first Player to enter its
 * trigger hands the compass on to linksTo.
 */
using UnityEngine;

public class NavigationWaypoint : MonoBehaviour {
	public NavigationWaypoint linksTo;
	public bool setAsActive;
	public bool hideCompassOnTrigger = true;
	
	private bool triggered;
	private NavigationSystem navSystem;

	private void Start() {
		GameObject[] goHUDs = GameObject.FindGameObjectsWithTag("HUD");
		foreach (GameObject go in goHUDs) {
			NavigationSystem ns = go.GetComponent<NavigationSystem>();
			if(ns != null) {
				navSystem = ns;
				navSystem.Register(this);
			}
		}
		
		if (setAsActive) {
			navSystem.SetCurrentWaypoint(this);
			navSystem.ShowCurrentWaypoint();
		}
	}

	private void OnTriggerEnter(Collider c) {
		if (triggered) return;
		
		if (c.tag == "Player") {
			navSystem.SetCurrentWaypoint(linksTo);
			if(hideCompassOnTrigger) navSystem.HideCurrentWaypoint();
			triggered = true;
		}
	}
}
