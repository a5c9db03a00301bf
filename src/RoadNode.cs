/*
 * A road graph vertex. Its neighbours are set in the editor and mirrored into neighbourData, a
 * list of Hashtable records keyed by strings such as "Node" and "ConnectionPoint". Init rebuilds
 * those records after dropping self-links and duplicates, Expand makes every link mutual, and
 * CalculateConnects adds a connection point per neighbour and renames the node by its degree. The
 * connections property lets SpanningTree walk the graph.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadNode : MonoBehaviour, GraphNode<RoadNode> {
	public float tiltIn, tiltOut;
	//roundabouts etc.
	public RoadCurveType type;
	public RoadConnectivity connectivity;
	//for neighbours
	public RoadNode[] neighbours = new RoadNode[5];

	public float size = 10;
	public float sharpness = 0.5f;
	public float spread = 9;

	public float internalLaneLength = 4;
	public float externalLaneLength = 12;

	public int laneCount = 2, internalLaneCount = 2;

	public int segments = 7;

	private List<Hashtable> _nd;
	/// <summary>
	/// Created on first access, so callers never see null.
	/// </summary>
	public List<Hashtable> neighbourData {
		get { 
			if(_nd == null) _nd = new List<Hashtable>();
			return _nd;
		}
	}
	/// <summary>
	/// Order follows neighbourData. A record missing the key yields null, which fails the cast for
	/// value types such as Vector3.
	/// </summary>
	public List<T> GetDataList<T>(string set) {
		List<T> list = new List<T>();
		for(int i = 0; i < neighbourData.Count; i++) {
			list.Add((T) neighbourData[i][set]);
		}
		return list;
	}
	public List<RoadNode> connections {
		get { return GetDataList<RoadNode>("Node");}
	}

	public override string ToString() {
		return name;
	}

	/// <summary>
	/// Clearing first lets Init be repeated, since later Hashtable.Add calls throw on existing
	/// keys.
	/// </summary>
	public void Init() {
		neighbourData.Clear();
		//remove duplicates
		for(int i = 0; i < neighbours.Length; i++) {
			// Self-links and repeats are nulled, so only the first occurrence of each neighbour
			// survives.
			if(neighbours[i] == this)
				neighbours[i] = null;
			for(int j = i + 1; j < neighbours.Length; j++)
				if(neighbours[j] == neighbours[i])
				neighbours[j] = null;
		}
		foreach(RoadNode neighbour in neighbours)
			if(neighbour != null && neighbour)
				AddNeighbour(neighbour);
	}

	private void AddNeighbour(RoadNode n) {
		Hashtable tab = new Hashtable();
		neighbourData.Add(tab);
		tab.Add("Node", n);
	}

	/// <summary>
	/// Writes only to the neighbour's neighbourData; its neighbours array is left as it is.
	/// </summary>
	public void Expand() {
		foreach(RoadNode neighbour in neighbours)
			if(neighbour != null && neighbour)
			if(neighbour.DataOf(this) == null) {
				neighbour.AddNeighbour(this);
			}
	}

	/// <summary>
	/// Example: with the node at the origin, size 10 and a neighbour at (30,0,40), the direction is
	/// (0.6,0,0.8) and the point is (6,0,8).
	/// </summary>
	public void CalculateConnects(int number) {
		foreach(Hashtable data in neighbourData) {
			Vector3 otherPos = (data["Node"] as RoadNode).transform.position;
			Vector3 biasVector = (otherPos - this.transform.position).normalized;
			Vector3 conPos = transform.position + biasVector * size;
			data.Add("ConnectionPoint", conPos);
		}
		if(neighbourData.Count == 0)	name = "Unconnected " + number;
		if(neighbourData.Count == 1)	name = "End Point " + number;
		if(neighbourData.Count == 2)	name = "Curve " + number;
		if(neighbourData.Count > 2)		name = "Cross-road " + number;
	}

	public Hashtable DataOf(RoadNode r) {
		if(neighbourData == null) return null;
		foreach(Hashtable t in neighbourData) {
			if((RoadNode)t["Node"] == r) return t;
		}
		return null;
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.DrawIcon(transform.position, "MeshFilter Icon.png");
		for(int i = 0; i < neighbours.Length; i++) {
			if(neighbours[i] != null && neighbours[i]) {
				Gizmos.color = Color.red * 0.5f;
				Gizmos.DrawLine(this.transform.position, neighbours[i].transform.position);
			}
		}
		if(neighbourData != null) {
			foreach(Hashtable data in neighbourData) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(this.transform.position, (Vector3)data["ConnectionPoint"]);
			}
		}
	}
}
