using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A walkable polygon of a navigation mesh (one of its triangles) and a node of the A* graph.
/// Its neighbours are the polygons across its edges, in its own mesh or welded from another one.
/// The geometry is tested on the XZ plane; heights come from the polygon's plane.
/// </summary>
public class NavigationPolygon : AStarNode
{
	// Welded edge ends may lie this far apart.
	public const float weldTolerance = 0.1f;
	// A point this close outside an edge still counts as on the polygon.
	private const float onEdge = 0.001f;

	public NavigationMesh mesh;
	public NavigationVertex[] vertices;
	public PolygonEdge[] edges;
	private List<AStarNode> linked = new List<AStarNode>();
	// The corners' mean, read as they are now.
	private Vector3 centre
	{
		get
		{
			Vector3 sum = Vector3.zero;
			foreach (NavigationVertex v in vertices) sum += v.position;
			return sum / vertices.Length;
		}
	}

	public NavigationPolygon(NavigationMesh owner, NavigationVertex[] corners, float winding)
	{
		mesh = owner;
		vertices = corners;
		edges = new PolygonEdge[corners.Length];
		for (int i = 0; i < corners.Length; ++i)
		{
			edges[i] = new PolygonEdge(this, corners[i], corners[(i + 1) % corners.Length], winding);
		}
	}
	
	public List<AStarNode> neighbours
	{
		get { return linked; }
	}
	
	/// <summary>
	/// The centre of the polygon, on its surface.
	/// </summary>
	public Vector3 playerPosition
	{
		get { return centre; }
	}
	
	/// <summary>
	/// The polygon's layer bit: that of its mesh's GameObject, which a traveller's travelLayers
	/// must hold.
	/// </summary>
	public int layerMask
	{
		get { return 1 << mesh.gameObject.layer; }
	}
	
	public bool CanMoveTo(AStarNode neighbour, AStarTraveller traveller)
	{
		return (((NavigationPolygon)neighbour).layerMask & traveller.travelLayers) != 0;
	}
	
	public float DistanceTo(AStarNode neighbour, AStarNode comingFrom, AStarTraveller traveller)
	{
		return (((NavigationPolygon)neighbour).centre - centre).magnitude;
	}

	public float EstimatedDistanceTo(AStarNode goal)
	{
		return (((NavigationPolygon)goal).centre - centre).magnitude;
	}
	
	/// <summary>
	/// Whether v lies over or under the polygon.
	/// </summary>
	public bool Contains(Vector3 v)
	{
		foreach (PolygonEdge e in edges)
		{
			// Distance outside the edge, along its outward normal.
			float outside = ((v.x - e.from.position.x) * e.outward.x + (v.z - e.from.position.z) * e.outward.z) / e.outward.magnitude;
			if (outside > onEdge) return false;
		}
		return true;
	}
	
	/// <summary>
	/// The height of the polygon's plane below or above v.
	/// </summary>
	public float HeightAt(Vector3 v)
	{
		Vector3 a = vertices[0].position;
		Vector3 n = Vector3.Cross(vertices[1].position - a, vertices[2].position - a);
		return a.y - (n.x * (v.x - a.x) + n.z * (v.z - a.z)) / n.y;
	}
	
	/// <summary>
	/// The point of the polygon nearest to v on the XZ plane, at the polygon's height there.
	/// </summary>
	public Vector3 ClosestPoint(Vector3 v)
	{
		if (Contains(v)) return new Vector3(v.x, HeightAt(v), v.z);
		
		Vector3 best = centre;
		float bestDistance = float.PositiveInfinity;
		foreach (PolygonEdge e in edges)
		{
			Vector3 d = e.to.position - e.from.position;
			float u = Mathf.Clamp01(((v.x - e.from.position.x) * d.x + (v.z - e.from.position.z) * d.z) / (d.x * d.x + d.z * d.z));
			Vector3 p = e.from.position + d * u;
			float distance = (p.x - v.x) * (p.x - v.x) + (p.z - v.z) * (p.z - v.z);
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = p;
			}
		}
		return best;
	}
	
	/// <summary>
	/// The edge through which the way from start to end leaves the polygon, with the fraction of
	/// the way at which it does (negative when start is already past it); null when end is on the
	/// polygon. start is taken to be on the polygon or on the way into it.
	/// </summary>
	public PolygonEdge ExitEdge(Vector3 start, Vector3 end, out float time)
	{
		Vector3 d = end - start;
		float length = Mathf.Sqrt(d.x * d.x + d.z * d.z);
		PolygonEdge exit = null;
		time = 1;
		foreach (PolygonEdge e in edges)
		{
			// Only edges the way heads out through; the one it came in by, or slides along, is
			// skipped.
			float outwards = d.x * e.outward.x + d.z * e.outward.z;
			if (outwards <= 1e-5f * length * e.outward.magnitude) continue;
			
			float t = ((e.from.position.x - start.x) * e.outward.x + (e.from.position.z - start.z) * e.outward.z) / outwards;
			if (t < time)
			{
				time = t;
				exit = e;
			}
		}
		return exit;
	}
	
	/// <summary>
	/// The edge through which the line leaves this polygon into one the navigator may enter, or
	/// null when the line ends on the polygon, misses it, or leaves it where the navigator cannot go.
	/// </summary>
	public PolygonEdge GetEdgeIntersect(Line line, Navigator navigator)
	{
		float time;
		PolygonEdge edge = ExitEdge(line.origin, line.destination, out time);
		if (edge == null || time < -onEdge || edge.polygon == null || !CanMoveTo(edge.polygon, navigator)) return null;
		
		// The line must cross the edge itself, not its extension, to pass through this polygon.
		float ratio = edge.GetEdgeIntersect(line);
		float slack = onEdge / edge.outward.magnitude;
		return (ratio >= -slack && ratio <= 1 + slack) ? edge : null;
	}
	
	/// <summary>
	/// The edge of a that leads to b, or null when they are not neighbours.
	/// </summary>
	public static PolygonEdge GetNeighbourEdge(NavigationPolygon a, NavigationPolygon b)
	{
		foreach (PolygonEdge e in a.edges)
		{
			if (e.polygon == b) return e;
		}
		return null;
	}
	
	/// <summary>
	/// Two edges can be welded when they belong to different meshes and their ends meet, in either
	/// direction.
	/// </summary>
	public static bool CheckWeld(PolygonEdge a, PolygonEdge b)
	{
		if (a.owner.mesh == b.owner.mesh) return false;
		return (Meet(a.from, b.to) && Meet(a.to, b.from)) || (Meet(a.from, b.from) && Meet(a.to, b.to));
	}
	
	static bool Meet(NavigationVertex a, NavigationVertex b)
	{
		return (a.position - b.position).magnitude <= weldTolerance;
	}
	
	/// <summary>
	/// Joins two outline edges of different meshes, making their polygons neighbours.
	/// </summary>
	public static void Weld(PolygonEdge a, PolygonEdge b)
	{
		if (a.weld == b) return;
		if (!CheckWeld(a, b)) throw new System.ArgumentException("Edges " + a.from.position + "-" + a.to.position + " and " + b.from.position + "-" + b.to.position + " do not meet");
		if (a.connected || b.connected) throw new System.InvalidOperationException("Edge is already welded");
		
		a.weld = b;
		b.weld = a;
		Link(a, b);
	}
	
	/// <summary>
	/// Undoes Weld; edges that are not welded to each other are left alone.
	/// </summary>
	public static void Unweld(PolygonEdge a, PolygonEdge b)
	{
		if (a.weld != b) return;
		
		a.weld = null;
		b.weld = null;
		a.polygon = null;
		b.polygon = null;
		a.owner.linked.Remove(b.owner);
		b.owner.linked.Remove(a.owner);
	}
	
	/// <summary>
	/// Makes the polygons of two coinciding edges neighbours across them.
	/// </summary>
	internal static void Link(PolygonEdge a, PolygonEdge b)
	{
		a.polygon = b.owner;
		b.polygon = a.owner;
		a.owner.linked.Add(b.owner);
		b.owner.linked.Add(a.owner);
	}
}
