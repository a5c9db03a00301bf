/*
 * A scene component tied to a road node, holding the node's lane count, lane spacing and outgoing
 * navigation connections. Each Initialize method clears the neighbours, links the node and derives
 * spread from the node's mesh width. Initialize also moves a point that is not a main entry away
 * from its node.
 */
using UnityEngine;

public class NavigationPoint:MonoBehaviour {
	public int laneCount=2;
	public NavigationConnection[] neighbours;
	public float spread=9f;
	public Vector3 bezierControlPoint;
	private Transform _loc;
	public RoadNode sourceNode;

	public Vector3 controlVector{
		get{
			// Points toward the node, scaled by its sharpness on curved nodes and by 0.75 on
			// straight ones.
			return (sourceNode.transform.position-transform.position)*(sourceNode.type!=RoadCurveType.straight?sourceNode.sharpness:0.75f);
		}
	}

	public bool isMainEntry{
		get{
			return sourceNode.laneCount==sourceNode.internalLaneCount || laneCount == sourceNode.internalLaneCount;
		}
	}

	public Transform location{
		get{
			if(_loc==null){
				_loc = transform;
			}
			return _loc;
		}
	}

	public void Initialize(RoadNode source){
		neighbours = new NavigationConnection[0];
		sourceNode = source;
		laneCount=source.laneCount;
		// Mesh width 6 with 2 lanes gives spread 6, so the lane offsets of ±0.5 become ±3.
		spread=2*RoadMesh.GetRoadMeshForNode(source).meshWidth/laneCount;
		// Moves the point away from the node by externalLaneLength along the line between them.
		if(!isMainEntry)
			transform.position -= (sourceNode.transform.position-transform.position).normalized*source.externalLaneLength;
	}

	public void InitializeInternal(RoadNode source){
		neighbours = new NavigationConnection[0];
		sourceNode = source;
		laneCount=source.internalLaneCount;
		spread=2*RoadMesh.GetRoadMeshForNode(source).meshWidth/laneCount;
	}

	public void InitializeExternal(RoadNode source){
		neighbours = new NavigationConnection[0];
		sourceNode = source;
		laneCount=source.laneCount;
		spread=2*RoadMesh.GetRoadMeshForNode(source).meshWidth/laneCount;
	}

	void OnDrawGizmosSelected () {
		Gizmos.DrawIcon(location.position,"Pseudo Scale.tiff");
		foreach(NavigationConnection conn in neighbours){
			conn.DrawGizmos();
		}
	}

}
