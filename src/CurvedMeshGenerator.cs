/*
 * Builds road geometry around one road node into a RoadMesh target, choosing the path by neighbour
 * count. One or two neighbours get a single Bezier strip through the node. Three or more get a
 * junction: an edge strip at each connection point, Bezier half-strips joining adjacent connection
 * points, and the inner edge points of those half-strips chained into one closed outline that is
 * filled. Each path writes the mesh strip index it created back into the neighbour's data table
 * under "Index".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurvedMeshGenerator : RoadMeshGenerator {

	private RoadMesh target;

	public CurvedMeshGenerator(RoadMesh tgt) {
		target = tgt;
	}

	public Bezier[] debugData{
		get{return null;}
	}

	/// <summary>
	/// Runs the curve from the first neighbour's connection point to the second's, or back to the
	/// node itself on a dead end. The inner control points sit on the lines toward the node
	/// position, scaled by sharpness, so 0 gives a straight line and 1 puts both control points at
	/// the node.
	/// </summary>
	private void Curve(RoadNode node) {
		bool pointEnd = (node.neighbourData.Count == 1)?true:false;
		
		Vector3 thisPos = node.transform.position;
		Vector3 otherPos = (Vector3) node.neighbourData[0]["ConnectionPoint"];
		
		float thisTexc = 0;
		if (node.neighbourData[0].Contains("TexCoord")){
			thisTexc = (float)node.neighbourData[0]["TexCoord"];
		}
		// AltCoord is read after TexCoord, so it wins when both are present; with neither the
		// coordinate stays 0.
		if (node.neighbourData[0].Contains("AltCoord")){
			thisTexc = (float)node.neighbourData[0]["AltCoord"];
		}
		Vector3 end;
		float endTexc = 0;
		if (!pointEnd) {
			end = (Vector3)node.neighbourData[1]["ConnectionPoint"];
			if (node.neighbourData[1].Contains("TexCoord")){
				endTexc = (float)node.neighbourData[1]["TexCoord"];
			}
			if (node.neighbourData[1].Contains("AltCoord")){
				endTexc = (float)node.neighbourData[1]["AltCoord"];
			}
		} else {
			end = thisPos;
			// On a dead end the far texture coordinate continues by distance, e.g. 10 m at 0.5 per
			// meter adds 5.
			endTexc = thisTexc + (otherPos - thisPos).magnitude * target.texturePerMeter;
		}
		
		float segLength = 1.0f / node.segments;
		float seg = 0;

		Bezier curve = new Bezier(otherPos, otherPos + (thisPos-otherPos) * node.sharpness, end + (thisPos - end) * node.sharpness, end);

		int lastStrip = target.AddVertexStrip(curve.Evaluate(0), Vector3.Cross(Vector3.up, curve.Derivative(0)).normalized, thisTexc, node.tiltIn);
		// Records the strip lying on the first neighbour's connection point.
		node.neighbourData[0].Add("Index", lastStrip);

		// Each step adds one quad strip at t = (i+1)/segments and interpolates texture coordinate
		// and tilt linearly in t, so with 4 segments the strips sit at 0.25, 0.5, 0.75 and 1.
		for(int i = 0; i < node.segments; ++i) {
			seg += segLength;

			Vector3 P = curve.Evaluate(seg);
			Vector3 dP = curve.Derivative(seg);
			Vector3 norm = Vector3.Cross(Vector3.up, dP).normalized;
			lastStrip = target.AddQuadStrip(lastStrip, P, norm, Mathf.Lerp(thisTexc, endTexc, (i + 1)/(float)node.segments), Mathf.Lerp(node.tiltIn, node.tiltOut, (i+1)/(float)node.segments));
		}

		// On a dead end the last strip sits at the node rather than on a neighbour, so no second
		// index is recorded.
		if (!pointEnd) node.neighbourData[1].Add("Index", lastStrip);
	}

	/// <summary>
	/// Builds one junction side from start to end, bent toward control. Texture coordinates grow by
	/// the chord length between samples, and each sample's inner edge point is appended to inners,
	/// giving segments + 1 points.
	/// </summary>
	private void SemiCurve(Vector3 control, Vector3 start, Vector3 end, List<Vector3> inners, int segments, float sharpness) {
		float seg = 1.0f / segments;
		float segment = 0;
		
		Bezier curve = new Bezier(start, start + (control-start) * sharpness, end + (control - end) * sharpness, end);
		float texc = 0;

		Vector3 inner;
		Vector3 P = curve.Evaluate(0);
		int lastStrip = target.AddSemiStrip(P, Vector3.Cross(Vector3.up, curve.Derivative(0)).normalized, out inner, texc);
		inners.Add(inner);

		for(int i = 0; i < segments; ++i) {
			segment += seg;			
			Vector3 newPoint = curve.Evaluate(segment);
			texc += (newPoint - P).magnitude * target.texturePerMeter;
			P = newPoint;
			Vector3 dP = curve.Derivative(segment);
			Vector3 norm = Vector3.Cross(Vector3.up, dP).normalized;
			int strip = target.AddSemiStrip(P, norm, out inner, texc);
			inners.Add(inner);
			target.ConnectSemi(lastStrip, strip);
			lastStrip = strip;
		}
	}

	/// <summary>
	/// Appends chain b to a when a's last point equals b's first or last point, dropping a's copy
	/// of the shared point; in the second case b is reversed in place first. Unity's Vector3
	/// equality is approximate, so near-equal points count. Both lists must be non-empty.
	/// </summary>
	private bool TryAdd(List<Vector3> a, List<Vector3> b) {
		Vector3 aEnd = a[a.Count-1];
		Vector3 bEnd = b[b.Count-1];
		Vector3 bStart = b[0];
		if (aEnd == bStart) {
			a.RemoveAt(a.Count-1);
			a.AddRange(b);
			return true;
		}
		if (aEnd == bEnd) {
			a.RemoveAt(a.Count-1);
			b.Reverse();
			a.AddRange(b);
			return true;
		}
		return false;
	}

	private void Split(RoadNode node) {
		Vector3 pos = node.transform.position;
		foreach(Hashtable neigh in node.neighbourData) {
			Vector3 point = (Vector3)neigh["ConnectionPoint"];
			float texc;
			if (neigh.Contains("AltCoord")) {
				texc = (float)neigh["AltCoord"];
			} else { 
				// A neighbour with neither AltCoord nor TexCoord stops the whole junction build.
				if (!neigh.Contains("TexCoord")) throw new System.Exception("no texcoord in node: " + node.name + " to " + ((RoadNode)neigh["Node"]).name);
				texc = (float)neigh["TexCoord"];
			}
			// The edge strip runs perpendicular to the line from the node centre to the connection
			// point, with no tilt.
			neigh.Add("Index", target.AddVertexStrip(point, Vector3.Cross(Vector3.up, point-pos).normalized, texc, 0));
		}

		List<List<Vector3>> hullSides = new List<List<Vector3>>();
		List<Vector3> ends = node.GetDataList<Vector3>("ConnectionPoint");
		
		// Sorting the ends around the node makes each side join two adjacent connection points,
		// with the last side wrapping back to the first.
		ends.Sort(new ConnectionOrdering(pos));
		for (int i = 0; i < ends.Count; ++i) {			
			hullSides.Add(new List<Vector3>());
			SemiCurve(pos, ends[i], ends[(i+1) % ends.Count], hullSides[hullSides.Count-1], node.segments, node.sharpness);
		}

		List<Vector3> hull = new List<Vector3>(hullSides[0]);
		hullSides.RemoveAt(0);
		int iter = 0;
		// After each successful join the scan restarts from the first remaining side; the loop
		// stops when all sides are joined or a full pass joins none.
		while (hullSides.Count > 0 && iter < hullSides.Count) {
			if (TryAdd(hull, hullSides[iter])) {
				hullSides.RemoveAt(iter);
				iter = 0;
			} else {
				iter++;
			}
		}
		hull.RemoveAt(hull.Count-1);
		// Reversing flips the winding order of the outline handed to the hull triangulation.
		hull.Reverse();
		target.AddTriangulatedHull(hull);
	}
	
	public void GenerateNodeMesh(RoadNode node) {
			
		// Nodes with no neighbours produce no geometry.
		if (node.neighbourData.Count > 2) {
			Split(node);
		} else if (node.neighbourData.Count > 0) {
			Curve(node);
		}
	}
}
