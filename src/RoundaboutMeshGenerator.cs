/*
 * Builds a roundabout's mesh into a RoadMesh. Each connection point gets a vertex strip. Then,
 * walking the points in angular order, every adjacent pair gets a straight semi-strip inward, an
 * arc on the circle of radius node.size - meshWidth, and a straight semi-strip back out, chained
 * by ConnectSemi. A texture coordinate carried by reference grows along each piece.
 * GenerateNodeMesh sets radius before Round because the arc and intersection steps read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundaboutMeshGenerator : RoadMeshGenerator {
	//for debugger reasons
	private List<Bezier> _debug;

	private RoadMesh target;
	private float radius;
	public RoundaboutMeshGenerator(RoadMesh tgt) {
		target = tgt;
	}

	public Bezier[] debugData {get {return _debug.ToArray();} }

	/// <summary>
	/// Adds semi-strips at start, control and end, with the middle one at the average texture
	/// coordinate. For example, legs of 3 and 4 with texturePerMeter 0.5 advance startTex by 3.5.
	/// It returns the end index or the start index, as getEndIndex asks.
	/// </summary>
	private int SemiSplit(Vector3 control, Vector3 start, Vector3 end, ref float startTex, bool getEndIndex) {
		float endTex = startTex + ((control - start).magnitude + (end - control).magnitude) * target.texturePerMeter;
		//float start gotten face straight forward from path with right lengths
		Vector3 inner;
		Vector3 normalA = Vector3.Cross(Vector3.up, (control - start)).normalized;
		Vector3 normalB = Vector3.Cross(Vector3.up, (end - control)).normalized;
		// Miter normal: for a 90° turn the dot product is 0, giving length √2, which keeps the
		// strip width constant across the corner.
		Vector3 normalC = (normalA + normalB) / (1 + Vector3.Dot(normalA, normalB));
		int curIdxA = target.AddSemiStrip(start, normalA, out inner, startTex);
		int curIdxB = target.AddSemiStrip(control, normalC, out inner,(endTex + startTex) / 2);
		int curIdxC = target.AddSemiStrip(end, normalB, out inner, endTex);	
		target.ConnectSemi(curIdxA, curIdxB);
		target.ConnectSemi(curIdxB, curIdxC);
		startTex = endTex;
		return getEndIndex ? curIdxC : curIdxA;
	}

	/// <summary>
	/// Projects from and to onto the circle and slerps between them in segs steps, from sidx
	/// onward. It returns the last index so the next piece can attach.
	/// </summary>
	private int SemiCircle(Vector3 control, Vector3 from, Vector3 to, ref float startTex, int sidx, int segs) {
		//the one problem with these points is that they are pulled towards the center of the control vector
		from = control + (from - control).normalized * radius;
		to = control + (to - control).normalized * radius;
		Vector3 fakeControl = from + (to - from) / 2;
		fakeControl = control + (fakeControl - control).normalized * radius;
		Vector3 inner;
		// With segs = 7 this is 1/6, so the slerp fractions run from 0 to 1 inclusive.
		float segPer = 1 / ((float)segs - 1);
		float currentSeg = 0;
		// One step's chord length turned into texture units; startTex first jumps by five of these
		// before any vertex is added.
		float xTexPerSeg = ((from - control) - Vector3.Slerp(from - control, to - control, segPer)).magnitude * target.texturePerMeter;
		startTex = startTex + xTexPerSeg * 5;
		for(int i = 0;i < segs;i++) {
			Vector3 nTo = to - control, 
					nFrom = from - control;
			Vector3 newDir = Vector3.Slerp(nFrom, nTo, currentSeg);
			// The normal points from the rim toward the centre.
			Vector3 newNormal = -newDir.normalized;
			int newIdx = target.AddSemiStrip(control + newDir, newNormal, out inner, startTex);
			target.ConnectSemi(sidx, newIdx);
			sidx = newIdx;
			startTex = startTex + xTexPerSeg;
			currentSeg += segPer;
		}
		return sidx;
	}

	private void Round(RoadNode node) {
		Vector3 center = node.transform.position;
		//create the unsmoothed verts
		foreach(Hashtable data in node.neighbourData) {
			Vector3 connection = (Vector3) data["ConnectionPoint"];
			float texCoord; 
			if(!data.Contains("AltCoord"))
				texCoord = (float) data["TexCoord"];
			else 
				texCoord = (float) data["AltCoord"];
			// Uses "AltCoord" when present, otherwise "TexCoord". "Index" must not already exist
			// because Hashtable.Add throws.
			data.Add("Index", target.AddVertexStrip(connection, Vector3.Cross(Vector3.up, connection - center).normalized, texCoord, 0));
		}
		//list ordered correctly, so that vectors point correctly around circle
		List<Vector3> connections = node.GetDataList<Vector3>("ConnectionPoint");
		connections.Sort(new ConnectionOrdering(center));
		for(int i = 0; i < connections.Count; i++) {
			// Texture runs restart at 0 for every pair of adjacent connections.
			float currentTex = 0;
			int next = (i + 1) % connections.Count;
			Vector3 fromVec = center - connections[i];
			fromVec = fromVec.normalized;
			Vector3 fromNorm = (fromVec * target.meshWidth);
			Vector3 fromOut = Vector3.Cross(fromNorm.normalized, Vector3.up) * target.meshWidth;
			// Where the path, offset sideways by meshWidth from the connection and heading toward
			// the centre, meets the circle; the inward straight ends here.
			Vector3 endStart = Utils.GetSphereIntersection(center, radius, connections[i] + fromOut, fromNorm);
			//first straight
			int l = SemiSplit(connections[i] + fromNorm, connections[i], endStart, ref currentTex, true);

			Vector3 toVec = (center - connections[next]).normalized * target.meshWidth;
			Vector3 toNorm = -Vector3.Cross(toVec.normalized, Vector3.up) * target.meshWidth;
			Vector3 endEnd = Utils.GetSphereIntersection(center, radius, connections[next] + toNorm, toVec);
			//do semi circle
			int m = SemiCircle(center, endStart, endEnd, ref currentTex, l, node.segments);
			//second straight
			int u = SemiSplit(connections[next] + toVec, endEnd, connections[next], ref currentTex, false);
			//connect last
			target.ConnectSemi(m, u);
		}
	}

	public void GenerateNodeMesh(RoadNode node) {
		_debug = new List<Bezier>();
		//bad simplification here
		radius = node.size - target.meshWidth;
		Round(node);
	}
}
