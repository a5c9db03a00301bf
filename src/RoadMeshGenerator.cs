/*
 * Builds the mesh for a RoadNode and exposes a Bezier array as debugData.
 */
using UnityEngine;

public interface RoadMeshGenerator {
	Bezier[] debugData {
		get;
	}
	
	void GenerateNodeMesh(RoadNode node);
}
