/*
 * Builds a navigation graph over every RoadNode in the scene and can turn closed paths of
 * navigation points into linked trigger waypoints. CreateNavigationPoints puts one NavigationPoint
 * at each node's connection point and stores it in that neighbour's hashtable under "Navigation
 * Point". It then links the points inside each node, and finally links each point to the point
 * facing it on the neighbouring node. These passes read "ConnectionPoint" and "Node" from the
 * neighbour data, so RoadNode.Init, Expand and CalculateConnects must have filled it in first.
 * Clean removes generated roots by their names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadNavigation : MonoBehaviour {
	private const string waypointRootName = "Waypoints";
	private const string navpointRootName = "Navigation Points";

	/// <summary>
	/// Size of the trigger BoxCollider that CreateWaypoint puts on every waypoint.
	/// </summary>
	public Vector3 boxSize;
	public int minimumPathLength;
	public int minimumPathDifference;

	private void Initialize() {

	}
	
	/// <summary>
	/// Treats the path as a closed loop, adding the segment from the last point back to the first.
	/// For example, points (0,0,0), (3,0,0) and (3,4,0) give 3 + 4 + 5 = 12. An empty list gives 0,
	/// and a single point adds a zero-length segment.
	/// </summary>
	private float LengthOf(List<NavigationPoint> path) {
		float l = 0;
		for(int i = 0; i < path.Count; i++) {
			int f = (i + 1) % path.Count;
			l += (path[i].transform.position - path[f].transform.position).magnitude;
		}
		return l;
	}

	/// <summary>
	/// Two paths count as the same circuit when their point counts differ by less than
	/// minimumPathDifference and fewer than that many points of the larger are missing from the
	/// smaller. Only the shorter one by LengthOf is kept, and on a tie the existing one stays.
	/// Example with minimumPathDifference 2: an existing 5-point path and a new 6-point path
	/// sharing 5 points give a count gap of 1 and a diffCount of 1, so they match. An early return
	/// also drops any removals already collected.
	/// </summary>
	private void TryAddPath(List<NavigationPoint> path, List<List<NavigationPoint>> existingPaths) {
		// Matches are collected first and removed after the loop, because removing from
		// existingPaths while enumerating it would throw.
		List<List<NavigationPoint>> toRemove = new List<List<NavigationPoint>>();
		foreach(List<NavigationPoint> p in existingPaths) {
			if(Mathf.Abs(p.Count - path.Count) < minimumPathDifference) {
				int diffCount = 0;
				List<NavigationPoint> larger = p.Count <= path.Count ? path : p;
				List<NavigationPoint> smaller = p.Count <= path.Count ? p : path;
				foreach(NavigationPoint l in larger)
					if(!smaller.Contains(l)) diffCount ++;
				if(diffCount < minimumPathDifference) {
					//eliminate the longer one or just not add it
					float otherPathLength = LengthOf(p);
					float thisPathLength = LengthOf(path);
					if(thisPathLength < otherPathLength) 
						toRemove.Add(p);
					else return;
				}
			}
		}
		foreach(List<NavigationPoint> p in toRemove)
			existingPaths.Remove(p);
		existingPaths.Add(path);
	}
	private void Traverse(NavigationPoint current, NavigationPoint start, List<NavigationPoint> visited, List<List<NavigationPoint>> paths) {
	}

	/// <summary>
	/// Children are gathered into a list before being destroyed so that the transform's child
	/// enumeration is not changed mid-loop. DestroyImmediate removes them at once rather than at
	/// the end of the frame.
	/// </summary>
	public void Clean() {
		List<Transform> remove = new List<Transform>();
		foreach(Transform t in transform)
			if(t.name == waypointRootName) remove.Add(t);
		foreach(Transform r in remove)
			DestroyImmediate(r.gameObject);
		remove = new List<Transform>();
		foreach(Transform t in transform)
			if(t.name == navpointRootName) remove.Add(t);
		foreach(Transform r in remove)
			DestroyImmediate(r.gameObject);
	}

	private NavigationPoint CreateNavigationPoint(RoadNode rn, Transform root, Vector3 pos, int number) {
		// Example: node "Curve 3" with number 1 gives "Curve 3 (Nav 1)".
		string name = rn.name + " (Nav " + number + ")";
		NavigationPoint p =  CreateCustomNavigationPoint(name, root, pos);
		p.Initialize(rn);
		return p;
	}

	private NavigationPoint CreateCustomNavigationPoint(string name, Transform root, Vector3 pos) {
		GameObject o = new GameObject(name);
		o.transform.parent = root;
		o.transform.position = pos;
		return o.AddComponent(typeof(NavigationPoint)) as NavigationPoint;
	}
	
	private void ConnectRoundabout(NavigationPoint a, NavigationPoint b, RoadNode n, Transform root) {
	}

	/// <summary>
	/// The name lookup in internals makes every internal lane that heads to the same target share
	/// one merge point. A new merge point gets exactly one connection onward to connect, running
	/// from lane 0 to connect's last lane.
	/// </summary>
	private NavigationPoint GetMergePoint(string name, Transform root, Vector3 pos, RoadNode rn, NavigationPoint connect, List<NavigationPoint> internals) {
		//return an existing merge point with the same name, if there is one.
		foreach(NavigationPoint p in internals)
			if(p.name == name)
				return p;
		NavigationPoint point = CreateCustomNavigationPoint(name, root, pos);
		point.InitializeExternal(rn);
		//single lane connection the other way
		point.neighbours = new NavigationConnection[1];
		point.neighbours[0] = new NavigationConnection(point, connect, -point.controlVector, connect.controlVector, 0, connect.laneCount - 1);
		internals.Add(point);
		return point;
	}
	
	/// <summary>
	/// Places a split point along point's control vector at externalLaneLength + internalLaneLength
	/// (16 with the defaults). It links the lower half of point's lanes to the upper half of the
	/// split point's lanes, then links the split point to a merge point in front of every other
	/// target.
	/// </summary>
	private void CreateInternalLanes(NavigationPoint point, List<NavigationPoint> targets, RoadNode rn, Transform root, List<NavigationPoint> internals) {
		//at internal lane length from this point
		Vector3 toCross = point.controlVector.normalized * rn.externalLaneLength, insideDir = point.controlVector.normalized * rn.internalLaneLength;
		Vector3 crossPos = point.transform.position + toCross + insideDir;
		
		NavigationPoint crossPoint =  CreateCustomNavigationPoint(point.name + "- internal lane split - ", root, crossPos);
		crossPoint.InitializeInternal(rn);
		
		//add the two one-way directions
		List<NavigationConnection> connections = new List<NavigationConnection>(point.neighbours);
		// If both points have 4 lanes, a runs over 0..1 and b over 3..2, which adds four
		// connections.
		for(int a = 0; a < point.laneCount / 2; a++)
			for(int b = crossPoint.laneCount - 1; b >= crossPoint.laneCount / 2; b--)
				connections.Add(new NavigationConnection(point, crossPoint, toCross * 0.2f,  - toCross * 0.7f, a, b));
		point.neighbours = connections.ToArray();
		
		//add and find the merge points
		connections = new List<NavigationConnection>(crossPoint.neighbours);
		// Index of point within targets; it stays 0 if point is not in the list.
		int myNumberInList = 0;
		for(int a = 0; a < targets.Count; a++)
			if(point == targets[a]) myNumberInList = a;

		for(int i = 0; i < targets.Count; i++) {
			if(myNumberInList != i) {
				Vector3 mergePos = targets[i].transform.position + targets[i].controlVector.normalized * (rn.externalLaneLength + rn.internalLaneLength);
				NavigationPoint mergePoint = GetMergePoint(targets[i].name + "- internal lane merge - ", root, mergePos, rn, targets[i], internals);
				// The lane depends on how far target i lies after this point in the sorted order.
				// With 4 targets and myNumberInList 1, i=2 gives 0, i=3 gives 1, and i=0 gives 2,
				// which is then clamped to the split point's last lane.
				int startLane = Mathf.Clamp((i + targets.Count - myNumberInList) % targets.Count - 1, 0, crossPoint.laneCount - 1);
				connections.Add(new NavigationConnection(crossPoint, mergePoint, crossPoint.controlVector, mergePoint.controlVector, startLane, mergePoint.laneCount - 1));
			}
		}
		crossPoint.neighbours = connections.ToArray();
	}

	/// <summary>
	/// Existing connections are kept and one is appended per lane in the lower half of point's
	/// lanes. Lane b is paired with target lane laneCount-b-1, so 4 lanes map 0→3 and 1→2.
	/// controlModifier scales both control vectors, and links between nodes pass -1.
	/// </summary>
	private void AddHalfLaneConnection(NavigationPoint point, NavigationPoint target, float controlModifier) {
		List<NavigationConnection> connections = new List<NavigationConnection>(point.neighbours);
		Vector3 pd = point.controlVector * controlModifier, td = target.controlVector * controlModifier;
		for(int b = 0; b < point.laneCount / 2; b++)
			connections.Add(new NavigationConnection(point, target, pd, td, b, target.laneCount - b - 1));
		point.neighbours = connections.ToArray();
	}

	private void CreateNavigationPoints() {
		Transform navRoot = new GameObject(navpointRootName).transform;
		navRoot.parent = transform;
		//all nodes, create navigation points at appropriate places
		Object[] objects = Object.FindObjectsOfType(typeof(RoadNode));
		for(int a = 0; a < objects.Length; a++) {
			RoadNode rn = objects[a] as RoadNode;
			int q = 0;
			foreach(Hashtable h in rn.neighbourData) {
				Vector3 connectionPoint = (Vector3)h["ConnectionPoint"];
				NavigationPoint x = CreateNavigationPoint(rn, navRoot, connectionPoint, q);
				// Hashtable.Add throws on a duplicate key, so this needs neighbour data freshly
				// rebuilt by RoadNode.Init.
				h.Add("Navigation Point", x);
				q++;
			}
			// Junctions and roundabouts need links among all their points; nodes with two
			// neighbours just join the pair below.
			if(rn.neighbourData.Count > 2 || rn.type == RoadCurveType.roundabout) {
				//make new nav (lane) points that avoid having roads meet it at a tiny angle!
				List<NavigationPoint> internals = new List<NavigationPoint>();
					
				List<NavigationPoint> navPoints = rn.GetDataList<NavigationPoint>("Navigation Point");
				// The sort, followed by the reversal, fixes which point is "next" (pick) and the
				// lane offsets used in CreateInternalLanes.
				navPoints.Sort(new NavigationOrdering(rn));
				navPoints.Reverse();
				for(int i = 0; i < navPoints.Count; i++) {
					int pick = (i + 1) % navPoints.Count;
					if(rn.type == RoadCurveType.roundabout) {
						ConnectRoundabout(navPoints[i], navPoints[pick], rn, navRoot);
					}
					else {
						//connect with everything that is not yet connected!
						//and fix tiny angle problem
						if(rn.connectivity == RoadConnectivity.oneWay) {
							// On one-way junctions each point links only to the next point in the
							// sorted order, wrapping from the last to the first.
							AddHalfLaneConnection(navPoints[i], navPoints[pick], 1);
						}
						else {
							if(rn.internalLaneCount != rn.laneCount) {
								CreateInternalLanes(navPoints[i], navPoints, rn, navRoot, internals);
							}
							else {
								// When internal and outer lane counts match, each point links
								// directly to every other point.
								for(int j = 0; j < navPoints.Count; j++)
									if(j != i) 
										AddHalfLaneConnection(navPoints[i], navPoints[j], 1);
							}
						}
					}
				}
			}
			else if (rn.connections.Count == 2) {
				//just connect the points
				NavigationPoint one = rn.neighbourData[0]["Navigation Point"] as NavigationPoint;
				NavigationPoint two = rn.neighbourData[1]["Navigation Point"] as NavigationPoint;
				// Linked both ways so traffic can pass through the curve in either direction.
				AddHalfLaneConnection(one, two, 1);
				AddHalfLaneConnection(two, one, 1);
			}
		}

		//fix spanning connections
		foreach(RoadNode rn in Object.FindObjectsOfType(typeof(RoadNode))) {
			// DataOf(rn) finds the neighbour's record pointing back at this node, so each road
			// segment is linked from both of its ends. This relies on Expand having made the links
			// mutual.
			foreach(Hashtable h in rn.neighbourData) {
				RoadNode rn2 = h["Node"] as RoadNode;
				Hashtable c2 = rn2.DataOf(rn);
				AddHalfLaneConnection(h["Navigation Point"] as NavigationPoint, c2["Navigation Point"] as NavigationPoint, -1);
			}
		}
	}

	/// <summary>
	/// The trigger collider uses boxSize; the Waypoint component is returned.
	/// </summary>
	private Waypoint CreateWaypoint(string name, Transform root, Vector3 pos) {
		GameObject o = new GameObject(name);
		o.transform.parent = root;
		o.transform.position = pos;
		BoxCollider c = o.AddComponent(typeof(BoxCollider)) as BoxCollider;
		c.size = boxSize;
		c.isTrigger = true;
		return o.AddComponent(typeof(Waypoint)) as Waypoint;
	}

	private void FindAllCircuits(RoadNode rn) {			
		List<List<NavigationPoint>> paths = new List<List<NavigationPoint>>();
		List<NavigationPoint> path = new List<NavigationPoint>();
		// The first neighbour's navigation point is both the starting point and the point a
		// circuit must return to.
		Traverse(rn.neighbourData[0]["Navigation Point"] as NavigationPoint, rn.neighbourData[0]["Navigation Point"] as NavigationPoint, path, paths);

		Transform waypointRoot = new GameObject(waypointRootName).transform;
		waypointRoot.parent = transform;

		int q = 0;
		//create waypoints, and link them together
		foreach(List<NavigationPoint> p in paths) {
			Transform pathRoot = new GameObject("Path " + q).transform;
			pathRoot.parent = waypointRoot;
			List<Waypoint> waypoints = new List<Waypoint>();
			for(int i = 0; i < p.Count; i++) {
				waypoints.Add(CreateWaypoint("Waypoint: " + i, pathRoot, p[i].transform.position));
			}
			for(int i = 0; i < waypoints.Count; i++) {
				// The modulo makes the last waypoint point back to the first, closing the loop.
				waypoints[i].next = waypoints[(i + 1) % waypoints.Count];
			}
			waypoints[0].Renumber();
			waypoints[0].Orient();
			q++;
		}

	}

	/// <summary>
	/// Clean is not called here, so roots from an earlier run stay unless it is called first.
	/// </summary>
	public void GenerateNavigation(RoadNode selected) {
		Initialize();
		CreateNavigationPoints();
	}
}
