/*
 * Gathers every ActivatedObject under each root and deactivates them, both when the goal activates
 * and when it deactivates.
 */
using UnityEngine;
using System.Collections.Generic;

//@addcomponent
public class GoalDeactivateRoadblock : MissionGoal {
	public List<GameObject> objectRoots;
	private List<ActivatedObject> objects;
	
	public override void OnActivate() {
		GetObjects();
		foreach(ActivatedObject ao in objects) {
			ao.Deactivate();
		}
	}
	
	protected void GetObjects() {
		objects = new List<ActivatedObject>();
		foreach(GameObject go in objectRoots) {
			objects.AddRange(go.GetComponentsInChildren<ActivatedObject>());	
		}
	}
	
	public override void OnDeactivate() {
		Debug.Log("Deactivated!");
		// Deactivation can come before activation, so the list is built here if it was never
		// filled.
		if(objects == null) GetObjects();
		
		if(objects == null) return;
		foreach(ActivatedObject ao in objects) {
			ao.Deactivate();
		}
	}
}
