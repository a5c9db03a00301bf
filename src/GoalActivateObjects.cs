/*
 * Activates every ActivatedObject found under the listed roots when the goal activates, and
 * deactivates those same objects when it deactivates.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoalActivateObjects : MissionGoal {

	public List<GameObject> objectRoots;
	
	private List<ActivatedObject> objects;
	
	public override void OnActivate()
	{
		objects = new List<ActivatedObject>();
		foreach(GameObject go in objectRoots)
			objects.AddRange(go.GetComponentsInChildren<ActivatedObject>());
		foreach(ActivatedObject ao in objects)
			ao.Activate();
	}
	
	
	public override void OnDeactivate()
	{
		// Deactivating before any activation does nothing.
		if (objects == null) return;
		foreach(ActivatedObject ao in objects)
			ao.Deactivate();
	}
}
