/*
 * Meshes a node into a RoadMesh. End points and curves get three vertex strips: the first
 * connection point, the node centre, and either the second connection point or the centre for an
 * end point. Junctions with more than two neighbours get a semi-strip fan between every angularly
 * adjacent pair of connection points. The first strip for each connection is stored under "Index".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StraightMeshGenerator : RoadMeshGenerator {
	private RoadMesh target;
	public StraightMeshGenerator(RoadMesh tgt) {
		target = tgt;
	}

	public Bezier[] debugData { get { return null; } }

	/// <summary>
	/// When GetTexCoord returns true, an extra strip with the alt coordinate is made first and
	/// recorded as "Index". A second strip at the same place with the main coordinate is the one
	/// meshed.
	/// </summary>
	void Curve (RoadNode node) {
		// this node only has one or two
		bool end = node.neighbourData.Count == 1;
		Vector3 centre = node.transform.position;
		Vector3 p0 = (Vector3) node.neighbourData[0]["ConnectionPoint"];
		Vector3 p2;
		if(!end) {		
			p2 = (Vector3) node.neighbourData[1]["ConnectionPoint"];
		}
		else {
			// An end point's curve runs from its single connection point to the centre.
			p2 = centre;
		}

		Vector3 n0 = Vector3.Cross(Vector3.up, (centre - p0)).normalized;
		Vector3 n2 = Vector3.Cross(Vector3.up, (p2 - centre)).normalized;
		// Miter normal, as in the roundabout generator: for perpendicular n0 and n2 its length is
		// √2.
		Vector3 middleNormal = (n0 + n2) / (1 + Vector3.Dot(n0, n2));
		float ax, bx, alt;
		int startIdx;
		if(target.GetTexCoord(node, 0, out ax, out alt)) {			
			startIdx = target.AddVertexStrip(p0, n0, alt, node.tiltIn);
			node.neighbourData[0].Add("Index", startIdx);
			startIdx = target.AddVertexStrip(p0, n0, ax, node.tiltIn);
		} else {
			startIdx = target.AddVertexStrip(p0, n0, ax, node.tiltIn);
			node.neighbourData[0].Add("Index", startIdx);
		}

		
		int current;
		if(target.GetTexCoord(node, 1, out bx, out alt)) {
			current = target.AddVertexStrip(p2, n2, alt, node.tiltIn);
			node.neighbourData[1].Add("Index", current);
			current = target.AddVertexStrip(p2, n2, bx, node.tiltOut);
		} else {
			current = target.AddVertexStrip(p2, n2, bx, node.tiltOut);
			if(!end)
					node.neighbourData[1].Add("Index", current);
		}
			
		// The centre strip averages the texture coordinates and tilts of both ends.
		int centreIdx = target.AddVertexStrip(centre, middleNormal, (bx + ax) / 2, (node.tiltIn + node.tiltOut) / 2);
		target.ConnectStripsFlipFree(startIdx, centreIdx);
		target.ConnectStripsFlipFree(centreIdx, current);
	}

	/// <summary>
	/// Texture always starts at 0 here, so every fan piece is textured from the same origin.
	/// </summary>
	private void SemiSplit(Vector3 control, Vector3 start, Vector3 end) {
		float startTex = 0;
		float endTex = ((control - start).magnitude + (end - control).magnitude) * target.texturePerMeter;
		//float start gotten face straight forward from path with right lengths
		Vector3 inner;
		Vector3 normalA = Vector3.Cross(Vector3.up, (control - start)).normalized;
		Vector3 normalB = Vector3.Cross(Vector3.up, (end - control)).normalized;
		Vector3 normalC = (normalA + normalB) / (1 + Vector3.Dot(normalA, normalB));
		int curIdxA = target.AddSemiStrip(start, normalA, out inner, startTex);
		int curIdxB = target.AddSemiStrip(control, normalC, out inner,(endTex + startTex) / 2);
		int curIdxC = target.AddSemiStrip(end, normalB, out inner, endTex);	
		target.ConnectSemi(curIdxA, curIdxB);
		target.ConnectSemi(curIdxB, curIdxC);
	}

	void Split (RoadNode node) {
		Vector3 center = node.transform.position;
		//create the unsmoothed verts
		foreach(Hashtable data in node.neighbourData) {
			Vector3 connection = (Vector3) data["ConnectionPoint"];
			float texCoord; 
			if(!data.Contains("AltCoord"))
				texCoord = (float) data["TexCoord"];
			else 
				texCoord = (float) data["AltCoord"];
			data.Add("Index", target.AddVertexStrip(connection, Vector3.Cross(Vector3.up, connection - center).normalized, texCoord, 0));
		}
		//list ordered correctly, so that vectors point correctly around circle
		List<Vector3> connections = node.GetDataList<Vector3>("ConnectionPoint");
		connections.Sort(new ConnectionOrdering(center));
		for(int i = 0; i < connections.Count; i++) {
			//create "splits"
			SemiSplit(center, connections[i], connections[(i + 1) % connections.Count]);
		}
	}

	/// <summary>
	/// A node with no neighbours produces no geometry.
	/// </summary>
	public void GenerateNodeMesh(RoadNode node) {
		if(node.neighbourData.Count > 2)
			Split(node);
		else if (node.neighbourData.Count > 0)
			Curve(node);
	}
}
