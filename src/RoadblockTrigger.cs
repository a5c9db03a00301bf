/*
 * Starts the assigned RoadblockManager, or the one on the same object, when a collider tagged
 * "Player" enters this trigger.
 */
using UnityEngine;

public class RoadblockTrigger : MonoBehaviour
{
	public	RoadblockManager	manager;
	
	void Start()
	{
		if (manager == null)	manager	= GetComponent<RoadblockManager>();
	}
	
	void OnTriggerEnter(Collider c)
	{
		if (c.tag != "Player")	return;
		
		manager.Spawn();
	}
}
