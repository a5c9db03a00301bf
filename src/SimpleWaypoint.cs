/*
 * Creates plain navigation waypoints under one shared "Waypoints" object, which is recreated if
 * destroyed. Create drops the position onto a Surface-layer hit found below it, then adds a
 * NavigatorBase and registers it. Relocate unregisters, moves and re-registers a navigator.
 */
using UnityEngine;

public class SimpleWaypoint : MonoBehaviour
{
	static Transform	_root;

	public static Transform	waypointRoot
	{
		get
		{
			if (_root)	{}	else _root	= null;
			
			if (_root == null)
			{
				GameObject	g	= new GameObject("Waypoints");
				
				_root	= g.transform;
			}
			
			return _root;
		}
	}

	public static Navigator Create(Vector3 position)
	{
		return Create(position, "Simple Waypoint");
	}

	public static Navigator Create(Vector3 position, string name)
	{
		GameObject	g	= new GameObject(name);
		
		g.transform.parent	= waypointRoot;

		RaycastHit	hit;
		// The ray starts 100 units above and runs 1000 down, so any surface down to 900 below sets
		// y; with no hit, y is kept.
		if (Physics.Raycast(position + Vector3.up * 100, -Vector3.up, out hit, 1000f, Utils.GetLayer("Surface")))
		{
			position.y	= hit.point.y;
		}
		g.transform.position	= position;
		
		Navigator	n	= g.AddComponent<NavigatorBase>();
		
		NavigationMesh.RegisterStatic(n);
		return n;
	}

	public static bool Relocate(Navigator n, Vector3 position)
	{
		if (n.ownerMesh != null)	n.ownerMesh.UnregisterStatic(n);

		n.connectedTransform.position	= position;

		NavigationMesh.RegisterStatic(n);

		// Succeeds only when registration found a polygon and the same downward ray meets no
		// Obstacle-layer collider.
		return n.currentPolygon != null && !Physics.Raycast(position + Vector3.up*100, -Vector3.up, 1000, Utils.GetLayer("Obstacle"));
	}
}
