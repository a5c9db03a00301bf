/*
 * Drives the navigation code through scenes built on flat grid meshes. Grid makes the mesh and
 * Floor puts it on a NavigationMesh object. Each test builds its scene with StartScene, advances
 * frames through EngineHost, and checks positions, paths or connections. Every test ends by
 * asserting that EngineHost logged no errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NavigationTests : HostTest
{
	// A flat grid of unit cells on the XZ plane, two triangles a cell, leaving out the given cells
	// (x, z).
	static Mesh Grid(int width, int depth, params int[] gaps)
	{
		// Vertices are laid out row by row, so vertex (x, z) has index z * (width + 1) + x; a 4 by
		// 2 grid has 15 vertices.
		List<Vector3> vertices = new List<Vector3>();
		for (int z = 0; z <= depth; ++z)
			for (int x = 0; x <= width; ++x)
				vertices.Add(new Vector3(x, 0, z));
		List<int> triangles = new List<int>();
		for (int z = 0; z < depth; ++z)
			for (int x = 0; x < width; ++x)
			{
				bool gap = false;
				// Gaps are read as (x, z) pairs, and a trailing odd value is ignored.
				for (int g = 0; g + 1 < gaps.Length; g += 2) gap |= gaps[g] == x && gaps[g + 1] == z;
				if (gap) continue;
				// a is the cell's corner at (x, z), b the corner at x + 1, c the corner at z + 1,
				// and d the opposite corner; cell (1, 0) of a 4-wide grid gives a 1, b 2, c 6, d
				// 7.
				int a = z * (width + 1) + x, b = a + 1, c = a + width + 1, d = c + 1;
				// Both triangles share the diagonal a-d and wind a, c, d and a, d, b, whose cross
				// products point along +Y.
				triangles.AddRange(new[] { a, c, d, a, d, b });
			}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}

	/// <summary>
	/// Puts the mesh under the given parent at the given world position, adding the MeshFilter
	/// before the NavigationMesh component.
	/// </summary>
	static NavigationMesh Floor(Mesh mesh, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject("Navigation");
		go.transform.parent = parent;
		go.transform.position = position;
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		return go.AddComponent<NavigationMesh>();
	}

	[Fact]
	public void EnemyRegistersOnItsPolygonAndKeepsTheRightOneWhileWalkingToAWaypoint()
	{
		NavigationMesh floor = null;
		AINavigation enemy = null;
		StartScene(() =>
		{
			floor = Floor(Grid(4, 2), null, Vector3.zero);
			enemy = new GameObject("Enemy").AddComponent<AINavigation>();
			enemy.transform.position = new Vector3(0.3f, 0, 0.6f);
		});
		// After one frame the enemy is expected to have picked the floor and the polygon under
		// (0.3, 0.6), which lies in cell (0, 0).
		EngineHost.Step();
		Assert.Same(floor, enemy.navigationMesh);
		Assert.Same(floor, enemy.currentPolygon.mesh);
		Assert.True(enemy.currentPolygon.Contains(new Vector3(0.3f, 0, 0.6f)));

		enemy.SetSpeeds(1, 1);
		// The waypoint at (3.6, 1.5) lies in cell (3, 1), the far corner of the 4 by 2 grid, so
		// the walk crosses several polygons.
		enemy.targetNavigator = SimpleWaypoint.Create(new Vector3(3.6f, 0, 1.5f));
		HashSet<NavigationPolygon> visited = new HashSet<NavigationPolygon>();
		for (int frame = 0; frame < 120; ++frame)
		{
			EngineHost.Step();
			// The polygon must match the position on every frame, not only at the end; the message
			// names the failing frame and point.
			Assert.True(enemy.currentPolygon.Contains(enemy.position), "frame " + frame + " at " + enemy.position);
			visited.Add(enemy.currentPolygon);
		}
		Assert.True(enemy.destinationReached);
		// At least three distinct polygons show that currentPolygon changed during the walk.
		Assert.True(visited.Count >= 3);
		Assert.True(enemy.isReachable);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void PathGoesRoundAGapInTheMesh()
	{
		Navigator from = null, to = null;
		// A wall of missing cells at x 1..2 for z 0..2 leaves a way through the top row only.
		StartScene(() => Floor(Grid(3, 3, 1, 0, 1, 1), null, Vector3.zero));
		// The waypoints are made after the scene starts, in cells (0, 0) and (2, 0), on either
		// side of the missing cells (1, 0) and (1, 1).
		from = SimpleWaypoint.Create(new Vector3(0.5f, 0, 0.5f));
		to = SimpleWaypoint.Create(new Vector3(2.5f, 0, 0.5f));

		List<AStarNode> path = AINavigation.aStar.GetPath(from.currentPolygon, to.currentPolygon, from);
		Assert.NotNull(path);
		Assert.Same(from.currentPolygon, path[0]);
		Assert.Same(to.currentPolygon, path[path.Count - 1]);
		// Each pair of consecutive polygons must share an edge, so the path never jumps across the
		// gap.
		for (int i = 0; i + 1 < path.Count; ++i)
			Assert.NotNull(NavigationPolygon.GetNeighbourEdge((NavigationPolygon)path[i], (NavigationPolygon)path[i + 1]));
		// A polygon whose playerPosition lies above z 2 shows that the path runs through the top
		// row of cells.
		Assert.Contains(path, p => ((NavigationPolygon)p).playerPosition.z > 2);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void PlayerRunningForwardStopsAtTheMeshEdge()
	{
		RobotMovement robot = null;
		StartScene(() =>
		{
			Floor(Grid(3, 3), null, Vector3.zero);
			GameObject camera = new GameObject("Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			// The CharacterController and RobotMovement go on the same object, the controller
			// first.
			robot = new GameObject("Player").AddComponent<CharacterController>().gameObject.AddComponent<RobotMovement>();
			robot.transform.position = new Vector3(1.5f, 0, 1.5f);
		});
		EngineHost.Step();
		robot.SendMessage("StartMoving");
		// Forward input is held for 2 seconds from z 1.5; the mesh ends at z 3.
		EngineHost.Axis("Vertical", 1);
		EngineHost.Run(2f);

		Vector3 p = robot.position;
		// The player must end within 0.1 of the edge without crossing it, and keep x at 1.5.
		Assert.InRange(p.z, 2.9f, 3.0001f);
		Assert.Equal(1.5f, p.x, 3);
		Assert.True(robot.currentPolygon.Contains(p));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void WeldingTwoPiecesConnectsTheirMeshes()
	{
		NavigationMesh left = null, right = null;
		PrefabConnector a = null, b = null;
		StartScene(() =>
		{
			// Each piece carries a 2 by 1 floor, at x 0 and x 2, so the two floors touch along x
			// 2; both connectors sit at (2, 0, 0.5), the middle of that shared edge.
			foreach (float x in new[] { 0f, 2f })
			{
				Transform piece = new GameObject("Piece").AddComponent<Connectable>().transform;
				NavigationMesh mesh = Floor(Grid(2, 1), piece, new Vector3(x, 0, 0));
				PrefabConnector connector = new GameObject("Connector").AddComponent<PrefabConnector>();
				connector.transform.parent = piece;
				connector.transform.position = new Vector3(2, 0, 0.5f);
				if (x == 0) { left = mesh; a = connector; }
				else { right = mesh; b = connector; }
			}
		});
		// Meshes that only touch are not connected until they are welded.
		Assert.False(NavigationMesh.AreConnected(left, right));

		PrefabConnector.Weld(a, b);
		Assert.True(NavigationMesh.AreConnected(left, right));
		// The link is checked in both directions.
		Assert.True(NavigationMesh.AreConnected(right, left));
		Assert.True(a.HasValidLinkTo(b));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void RoadMeshIsBuiltFromCurvedNodesAndAJunction()
	{
		RoadMesh road = null;
		RoadNode[] nodes = null;
		StartScene(() =>
		{
			road = new GameObject("Road").AddComponent<RoadMesh>();
			road.defaultMaterials = new Material[4];
			road.defaultTags = new[] { "Untagged", "Untagged", "Untagged", "Untagged" };
			// A junction with three arms: two dead ends and a bend leading to a third dead end.
			Vector3[] at = { new Vector3(0, 0, 0), new Vector3(-30, 0, 0), new Vector3(30, 0, 0), new Vector3(0, 0, 30), new Vector3(30, 0, 60) };
			nodes = new RoadNode[at.Length];
			for (int i = 0; i < at.Length; ++i)
			{
				nodes[i] = new GameObject("Node").AddComponent<RoadNode>();
				nodes[i].transform.parent = road.transform;
				nodes[i].transform.position = at[i];
			}
			// Only nodes 0 and 3 are given neighbour lists, and the link between them is listed on
			// both.
			nodes[0].neighbours = new[] { nodes[1], nodes[2], nodes[3] };
			nodes[3].neighbours = new[] { nodes[0], nodes[4] };
		});
		foreach (RoadNode n in nodes) n.Init();
		foreach (RoadNode n in nodes) n.Expand();
		// CalculateConnects is given each node's index in the array.
		for (int i = 0; i < nodes.Length; ++i) nodes[i].CalculateConnects(i);
		road.GenerateMesh();

		List<MeshFilter> parts = new List<MeshFilter>();
		foreach (Transform child in road.transform)
			if (child.name == "RoadMesh") parts.Add(child.GetComponent<MeshFilter>());
		// The three road sub-meshes of the profile and the junction's inner hull.
		Assert.Equal(4, parts.Count);
		foreach (MeshFilter part in parts)
		{
			Vector3[] vertices = part.sharedMesh.vertices;
			Assert.NotEmpty(vertices);
			// Every vertex coordinate must be finite, and every triangle index must point into the
			// part's own vertex array.
			Assert.All(vertices, v => Assert.True(float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z), v.ToString()));
			Assert.All(part.sharedMesh.triangles, t => Assert.InRange(t, 0, vertices.Length - 1));
		}
		Assert.Empty(EngineHost.errors);
	}
}
