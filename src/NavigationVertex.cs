using UnityEngine;

/// <summary>
/// A corner of navigation polygons, shared by the polygons of one mesh that meet there.
/// </summary>
public class NavigationVertex
{
	public Vector3 position;

	public NavigationVertex(Vector3 pos)
	{
		position = pos;
	}
}
