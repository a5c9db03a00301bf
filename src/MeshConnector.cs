/*
 * Builds straight road pieces that bridge connection points between separate RoadMesh objects.
 * GenerateMeshes gathers every road mesh's outside connections and drops any that Equate an
 * earlier entry. Connect then lays a vertex strip at each end and triangulates between them into
 * child objects named "Connection Mesh". Clean removes those children together with their meshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeshConnector : MonoBehaviour {

	private const string meshObjectName = "Connection Mesh";

	public void Clean () {
		// Children are collected first and destroyed afterwards, since destroying while iterating
		// the transform would alter the set being walked.
		ArrayList kill = new ArrayList();
		foreach (Transform child in transform) {
			if (child.name == meshObjectName) {
				kill.Add(child);
			}
		}
		foreach (Transform child in kill) {
			MeshFilter filt = (MeshFilter)child.GetComponent(typeof(MeshFilter));
			if (filt != null) {
				DestroyImmediate(filt.sharedMesh);
			}
			DestroyImmediate(child.gameObject);
		}
	}

	/// <summary>
	/// Adds one vertex per profile entry, with u taken from the profile's z and v from texc, and
	/// returns the index of the first vertex added.
	/// </summary>
	public int AddVertexStrip(List<Vector3> vertices, List<Vector2> texCoords, RoadMesh rm, Vector3 pos, Vector3 dir, float texc) {
		int start = vertices.Count;
		Vector3 normal = Vector3.up;
		
		for (int i = 0; i < rm.profile.Length; ++i) {
			Vector3 point = rm.GetProfileCoordinate(i, pos, dir, normal);
			vertices.Add(point);
			texCoords.Add(new Vector2(rm.profile[i].z, texc));
		}
		return start;
	}
	
	private void Connect(Connection c) {
		RoadMesh rm0 = RoadMesh.GetRoadMeshForNode(c.low);
		
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> texCoords = new List<Vector2>();
		
		Vector3 leftEnd = (Vector3)c.low.DataOf(c.high)["ConnectionPoint"];
		Vector3 rightEnd = (Vector3)c.high.DataOf(c.low)["ConnectionPoint"];
				
		Vector3 normal = Vector3.up;
		// Points across the road, perpendicular to the line between the two ends; scaled by
		// meshWidth it sets the profile's width.
		Vector3 direction = -Vector3.Cross(normal, (leftEnd-rightEnd).normalized).normalized;
		int leftStrip = AddVertexStrip(vertices, texCoords, rm0, leftEnd, direction * rm0.meshWidth, 0);
		// The far strip's v equals the gap length times texturePerMeter, e.g. 8 m at 0.25 per
		// meter gives 2.
		int rightStrip = AddVertexStrip(vertices, texCoords, rm0, rightEnd, direction * rm0.meshWidth, (leftEnd - rightEnd).magnitude * rm0.texturePerMeter);

		List<TriangleSet> sets = new List<TriangleSet>();
		TriangleSet current = new TriangleSet();
		// The difference between the two strip indices is the profile length, so this walks the
		// gaps between adjacent profile vertices. A gap without a quad closes the current set, and
		// each set then takes the material and tag at its own index.
		for (int i = 0; i < rightStrip - leftStrip - 1; ++i) {
			if (rm0.HasQuad(i)) {
				current.AddTriangle(leftStrip + i + 1, leftStrip + i, rightStrip + i);
				current.AddTriangle(rightStrip + i + 1, leftStrip + i + 1, rightStrip + i);
			} else {
				sets.Add(current);
				current = new TriangleSet();
			}
		}
		sets.Add(current);

		for (int i = 0; i < sets.Count; ++i) {
			GameObject go = rm0.CreateMeshObject(vertices, texCoords, sets[i], rm0.defaultMaterials[i], rm0.defaultTags[i]);
			// Named and kept under this connector, so Clean finds it and RoadMesh.Clean leaves it.
			if (go != null) {
				go.name = meshObjectName;
				go.transform.parent = transform;
			}
		}
	}

	/// <summary>
	/// Adds to listA, in place, each connection of listB that Equate matches to none already there,
	/// and returns listA.
	/// </summary>
	private static List<Connection> MergeWithoutDuplicates(List<Connection> listA, List<Connection> listB) {
		foreach (Connection conn in listB) {
			bool cont = false;
			foreach (Connection compare in listA) {
				if (compare.Equate(conn)) {
					cont = true;
					break;
				}
			}
			if (!cont) listA.Add(conn);
		}
		return listA;
	}

	public void GenerateMeshes() {
		List<Connection> connections = new List<Connection>();

		// connect points
		foreach (RoadMesh rm in FindObjectsOfType(typeof(RoadMesh))) {
			connections = MergeWithoutDuplicates(connections, rm.AllOutsideConnections());
		}
		foreach (Connection c in connections) {
			Connect(c);
		}
	}
}
