using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The walkable surface of a level piece, built in Awake from the mesh on its GameObject: each
/// triangle a polygon, neighbours across shared edges (corners at equal positions are shared).
/// Navigators registered here have their current polygon, mesh and reachability kept up to date as
/// they move; static ones (waypoints, cover spots) are placed once.
/// </summary>
public class NavigationMesh : MonoBehaviour
{
	public static List<NavigationMesh> allMeshes = new List<NavigationMesh>();
	
	public List<Navigator> staticObjects;
	
	private List<NavigationPolygon> polygons;
	private List<PolygonEdge> outerEdges;
	private List<Navigator> navigators;
	// In the mesh's local space, like its corners.
	private Vector3 centre;
	
	/// <summary>
	/// The centre of the surface, weighted by polygon area.
	/// </summary>
	public Vector3 playerPosition
	{
		get { return transform.TransformPoint(centre); }
	}
	
	void Awake()
	{
		allMeshes.RemoveAll(m => m == null);
		allMeshes.Add(this);
		
		staticObjects = new List<Navigator>();
		navigators = new List<Navigator>();
		polygons = new List<NavigationPolygon>();
		outerEdges = new List<PolygonEdge>();
		
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		Vector3[] points = mesh.vertices;
		int[] triangles = mesh.triangles;
		
		// Mesh vertices at the same world position become one corner.
		List<NavigationVertex> corners = new List<NavigationVertex>();
		int[] cornerOf = new int[points.Length];
		Dictionary<long, List<int>> cells = new Dictionary<long, List<int>>();
		for (int i = 0; i < points.Length; ++i)
		{
			Vector3 p = transform.TransformPoint(points[i]);
			cornerOf[i] = FindCorner(corners, cells, p);
			if (cornerOf[i] < 0)
			{
				cornerOf[i] = corners.Count;
				corners.Add(new NavigationVertex(transform, points[i]));
				long cell = Cell(Mathf.FloorToInt(p.x * 100), Mathf.FloorToInt(p.y * 100), Mathf.FloorToInt(p.z * 100));
				if (!cells.ContainsKey(cell)) cells[cell] = new List<int>();
				cells[cell].Add(cornerOf[i]);
			}
		}
		
		// An edge met a second time joins its two polygons.
		Dictionary<long, PolygonEdge> open = new Dictionary<long, PolygonEdge>();
		float totalArea = 0;
		Vector3 weighted = Vector3.zero;
		for (int t = 0; t + 2 < triangles.Length; t += 3)
		{
			int[] index = new int[] { cornerOf[triangles[t]], cornerOf[triangles[t + 1]], cornerOf[triangles[t + 2]] };
			Vector3 a = corners[index[0]].position, b = corners[index[1]].position, c = corners[index[2]].position;
			float area = (b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x);
			// Triangles with no extent on the ground (walls, collapsed corners) cannot be walked on.
			if (Mathf.Abs(area) < 1e-6f) continue;
			
			NavigationVertex[] vertices = new NavigationVertex[] { corners[index[0]], corners[index[1]], corners[index[2]] };
			NavigationPolygon polygon = new NavigationPolygon(this, vertices, Mathf.Sign(area));
			polygons.Add(polygon);
			totalArea += Mathf.Abs(area);
			weighted += polygon.playerPosition * Mathf.Abs(area);
			
			for (int i = 0; i < 3; ++i)
			{
				int from = index[i], to = index[(i + 1) % 3];
				long key = (long)Mathf.Min(from, to) * points.Length + Mathf.Max(from, to);
				PolygonEdge other;
				if (open.TryGetValue(key, out other))
				{
					NavigationPolygon.Link(other, polygon.edges[i]);
					open.Remove(key);
				}
				else open[key] = polygon.edges[i];
			}
		}
		
		foreach (NavigationPolygon polygon in polygons)
		{
			foreach (PolygonEdge edge in polygon.edges)
			{
				if (edge.polygon == null) outerEdges.Add(edge);
			}
		}
		centre = transform.InverseTransformPoint(totalArea > 0 ? weighted / totalArea : transform.position);
	}
	
	void OnDestroy()
	{
		allMeshes.Remove(this);
		foreach (PolygonEdge edge in outerEdges)
		{
			if (edge.connected) NavigationPolygon.Unweld(edge, edge.weld);
		}
	}
	
	void Update()
	{
		foreach (Navigator n in navigators.ToArray())
		{
			// A navigator destroyed without unregistering is dropped.
			if ((n as Object) == null) navigators.Remove(n);
			else Track(n);
		}
	}
	
	/// <summary>
	/// Registers a moving navigator with the mesh it stands on (or the nearest one) and sets its
	/// current polygon, mesh and reachability; null when there is no mesh.
	/// </summary>
	public static NavigationMesh RegisterNavigator(Navigator n)
	{
		NavigationPolygon nearest;
		NavigationPolygon polygon = Locate(n.position, null, out nearest);
		if (nearest == null) return null;
		
		if (n.currentMesh != null) n.currentMesh.navigators.Remove(n);
		if (polygon == null && n.forceOnMesh) polygon = nearest;
		n.currentPolygon = polygon;
		n.currentMesh = nearest.mesh;
		n.isReachable = polygon != null;
		nearest.mesh.navigators.Add(n);
		return nearest.mesh;
	}
	
	public void UnregisterNavigator(Navigator n)
	{
		navigators.Remove(n);
		if (n.currentMesh != null) n.currentMesh.navigators.Remove(n);
	}
	
	/// <summary>
	/// Registers something that does not move with the mesh it stands on (or the nearest one) and
	/// sets its polygon, which stays null when it is off every mesh.
	/// </summary>
	public static NavigationMesh RegisterStatic(Navigator n)
	{
		NavigationPolygon nearest;
		NavigationPolygon polygon = Locate(n.position, null, out nearest);
		if (n.ownerMesh != null) n.ownerMesh.UnregisterStatic(n);
		if (polygon == null && n.forceOnMesh) polygon = nearest;
		n.currentPolygon = polygon;
		n.isReachable = polygon != null;
		if (nearest == null) return null;
		
		n.ownerMesh = nearest.mesh;
		n.currentMesh = nearest.mesh;
		nearest.mesh.staticObjects.Add(n);
		return nearest.mesh;
	}
	
	public void UnregisterStatic(Navigator n)
	{
		staticObjects.Remove(n);
		if (n.ownerMesh == this) n.ownerMesh = null;
	}
	
	/// <summary>
	/// Whether one can walk from mesh a to mesh b through welded edges.
	/// </summary>
	public static bool AreConnected(NavigationMesh a, NavigationMesh b)
	{
		if (a == null || b == null) return false;
		
		List<NavigationMesh> reached = new List<NavigationMesh>();
		reached.Add(a);
		for (int i = 0; i < reached.Count; ++i)
		{
			if (reached[i] == b) return true;
			foreach (PolygonEdge edge in reached[i].outerEdges)
			{
				if (edge.connected && !reached.Contains(edge.polygon.mesh)) reached.Add(edge.polygon.mesh);
			}
		}
		return false;
	}
	
	/// <summary>
	/// The edge of the mesh's outline nearest to v, welded or not; null for an empty mesh.
	/// </summary>
	public PolygonEdge ClosestEdge(Vector3 v)
	{
		PolygonEdge closest = null;
		float distance = float.PositiveInfinity;
		foreach (PolygonEdge edge in outerEdges)
		{
			float d = edge.DistanceTo(v);
			if (d < distance)
			{
				distance = d;
				closest = edge;
			}
		}
		return closest;
	}
	
	public Vector3 ClampMoveVector(Navigator n, Vector3 move)
	{
		return ClampMoveVector(n, move, n.travelLayers);
	}
	
	/// <summary>
	/// The part of move (on the XZ plane; y is kept) that stays on polygons the travel layers allow,
	/// walking from the navigator's polygon across the edges the move crosses. A blocking edge
	/// turns the rest of the move into a slide along it. The navigator's polygon is brought up to
	/// date first.
	/// </summary>
	public Vector3 ClampMoveVector(Navigator n, Vector3 move, int travelLayers)
	{
		Track(n);
		NavigationPolygon polygon = n.currentPolygon;
		if (polygon == null) return move;
		
		Vector3 position = n.position;
		// A navigator off its polygon is taken back onto it.
		Vector3 start = polygon.ClosestPoint(position);
		Vector3 end = start + move;
		int slides = 0;
		// Each step crosses one edge; the bound only guards against rounding loops.
		for (int step = 0; step < 1000; ++step)
		{
			float time;
			PolygonEdge edge = polygon.ExitEdge(start, end, out time);
			if (edge == null) break;
			
			Vector3 crossing = start + (end - start) * Mathf.Max(time, 0);
			if (edge.polygon != null && (edge.polygon.layerMask & travelLayers) != 0)
			{
				polygon = edge.polygon;
				start = crossing;
			}
			else if (slides++ < 2)
			{
				Vector3 along = edge.to.position - edge.from.position;
				along.y = 0;
				along.Normalize();
				start = crossing;
				end = crossing + along * Vector3.Dot(end - crossing, along);
			}
			else
			{
				end = crossing;
				break;
			}
		}
		
		Vector3 clamped = end - position;
		clamped.y = move.y;
		return clamped;
	}
	
	/// <summary>
	/// Brings a navigator's polygon, mesh and reachability up to date with its position. Off every
	/// mesh it keeps its last polygon (unless forced onto the nearest) and is not reachable.
	/// </summary>
	static void Track(Navigator n)
	{
		NavigationPolygon nearest;
		NavigationPolygon polygon = Locate(n.position, n.currentPolygon, out nearest);
		if (polygon == null && n.forceOnMesh) polygon = nearest;
		n.isReachable = polygon != null;
		if (polygon == null) return;
		
		n.currentPolygon = polygon;
		if (polygon.mesh != n.currentMesh)
		{
			// Crossing a welded edge moves the registration to the other mesh.
			if (n.currentMesh != null && n.currentMesh.navigators.Remove(n)) polygon.mesh.navigators.Add(n);
			n.currentMesh = polygon.mesh;
		}
	}
	
	/// <summary>
	/// The polygon over or under v, looked for first on hint and its neighbours, then on every mesh
	/// (the one nearest in height where several overlap); null when v is off every mesh. nearest is
	/// the found polygon, or else the polygon closest to v.
	/// </summary>
	static NavigationPolygon Locate(Vector3 v, NavigationPolygon hint, out NavigationPolygon nearest)
	{
		nearest = null;
		if (hint != null && hint.mesh != null)
		{
			if (hint.Contains(v)) return nearest = hint;
			foreach (AStarNode node in hint.neighbours)
			{
				if (((NavigationPolygon)node).Contains(v)) return nearest = (NavigationPolygon)node;
			}
		}
		
		NavigationPolygon found = null;
		float height = float.PositiveInfinity, distance = float.PositiveInfinity;
		foreach (NavigationMesh mesh in allMeshes)
		{
			if (mesh == null) continue;
			foreach (NavigationPolygon polygon in mesh.polygons)
			{
				if (polygon.Contains(v))
				{
					float h = Mathf.Abs(polygon.HeightAt(v) - v.y);
					if (h < height)
					{
						height = h;
						found = polygon;
					}
				}
				else if (found == null)
				{
					float d = (polygon.ClosestPoint(v) - v).magnitude;
					if (d < distance)
					{
						distance = d;
						nearest = polygon;
					}
				}
			}
		}
		if (found != null) nearest = found;
		return found;
	}
	
	/// <summary>
	/// The corner already at p, or -1.
	/// </summary>
	static int FindCorner(List<NavigationVertex> corners, Dictionary<long, List<int>> cells, Vector3 p)
	{
		int cx = Mathf.FloorToInt(p.x * 100), cy = Mathf.FloorToInt(p.y * 100), cz = Mathf.FloorToInt(p.z * 100);
		// Equal positions lie in the same or a bordering centimetre cell.
		for (int x = cx - 1; x <= cx + 1; ++x)
		for (int y = cy - 1; y <= cy + 1; ++y)
		for (int z = cz - 1; z <= cz + 1; ++z)
		{
			List<int> list;
			if (!cells.TryGetValue(Cell(x, y, z), out list)) continue;
			foreach (int i in list)
			{
				if (corners[i].position == p) return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The key of a centimetre cell of space; cells sharing a key are told apart by position.
	/// </summary>
	static long Cell(int x, int y, int z)
	{
		return ((long)x * 73856093) ^ ((long)y * 19349663) ^ ((long)z * 83492791);
	}
}
