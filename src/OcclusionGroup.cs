/*
 * Shows only the renderers and lights of the group holding the player and of that group's
 * neighbours. Every group registers in a shared static list. The first one makes neighbour links
 * two-way, finds the object tagged Player, and checks the player's position every two seconds, or
 * at once through ForceOcclusion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OcclusionGroup : MonoBehaviour 
{
	public List<OcclusionGroup> neighbours;
	public List<Renderer> affectedRenderers;
	public List<Light> affectedLights;
	public List<Renderer> ignoreObjects;

	public Vector3 center;
	public Vector3 size;
	public Bounds bounds
	{
		get 
		{
			// center and size are in this group's local space; DoOcclusion converts the player's
			// position into that space before testing.
			return new Bounds(center,size);
		}
	}

	public bool drawPersistent = false;

	void CleanGroups ()
	{
		List<OcclusionGroup> removables = new List<OcclusionGroup>();

		foreach(OcclusionGroup group in groups)
		{
			// Unity's overloaded null test also catches groups whose objects were destroyed, so
			// they are dropped before this one registers.
			if(!group)
				removables.Add(group);
		}
		foreach(OcclusionGroup removable in removables)
		{
			groups.Remove(removable);
		}
	}
	
	Transform player;
	Transform cachedTransform;

	void Awake ()
	{
		cachedTransform = transform;

		CleanGroups();
		groups.Add(this);
	}

	void Start ()
	{
		// Do this only once...
		if(groups.IndexOf(this) == 0)
		{
			foreach(OcclusionGroup group in groups)
			{
				foreach(OcclusionGroup nb in group.neighbours)
				{
					if(!nb.neighbours.Contains(group))
					{
						nb.neighbours.Add(group);
					}
				}
			}
			player = GameObject.FindWithTag("Player").transform;
			StartCoroutine("ManageOcclusion");
		}
	}

	public void Switch(bool on)
	{
		foreach (Renderer renderer in affectedRenderers)
		{
			if(renderer != null)
				renderer.enabled = on;
		}
		foreach (Light l in affectedLights)
		{
			if(l != null)
				l.enabled = on;
		}
	}

	// Current

	OcclusionGroup current;
	static List<OcclusionGroup> groups = new List<OcclusionGroup>();

	void SwitchTo (OcclusionGroup o)
	{
		current = o;

		foreach (OcclusionGroup group in groups)
		{
			// Each group is switched on when it is current or a neighbour of current, and off
			// otherwise.
			group.Switch( group == current || current.neighbours.Contains(group));
		}
	}

	public static void ForceOcclusion ()
	{
		if(groups.Count>0)
			groups[0].DoOcclusion();
	}

	void DoOcclusion ()
	{
		foreach (OcclusionGroup group in groups)
		{
			Vector3 rel = group.cachedTransform.InverseTransformPoint(player.position);
			if (group.bounds.Contains(rel))
			{
				if (current != group)
				{
					SwitchTo(group);
					break;
				}				
			}
		}
	}
	
	IEnumerator ManageOcclusion ()
	{
		while (true)
		{
			DoOcclusion();
			yield return new WaitForSeconds(2);
		}
	}
	
	void OnDrawGizmos ()
	{
		// The two gizmo methods are complementary, so the cube is always drawn when drawPersistent
		// is set, and otherwise only while selected.
		if(!drawPersistent)
			return;

		Gizmos.color = Color.blue * 0.4f;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(center,size);
	}

	void OnDrawGizmosSelected ()
	{
		if(drawPersistent)
			return;

		Gizmos.color = Color.blue * 0.4f;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(center,size);
	}
}
