/*
 * On Start, hands its member list, by default its active children, to the scene's FlockManager and
 * keeps the resulting Flock.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlockCreator : MonoBehaviour
{
	public List<GameObject> flockMembers;
	public bool flockChildren = true;

	public Flock flock;

	private void Start()
	{
		if (flockChildren)
		{
			flockMembers = new List<GameObject>();
			foreach (Transform p in transform)
			{
				if (p.gameObject.active)
					flockMembers.Add(p.gameObject);
			}
		}
		FlockManager f = (FlockManager)FindObjectOfType(typeof(FlockManager));
		flock = f.AddFlock(flockMembers);
	}
}
