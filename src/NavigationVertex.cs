using UnityEngine;

/// <summary>
/// A corner of navigation polygons, shared by the polygons of one mesh that meet there. It is kept
/// in the mesh's local space, so it follows the mesh's piece when that moves.
/// </summary>
public class NavigationVertex
{
	private Transform frame;
	private Vector3 local;

	public NavigationVertex(Transform owner, Vector3 pos)
	{
		frame = owner;
		local = pos;
	}

	public Vector3 position
	{
		get { return frame.TransformPoint(local); }
	}
}
