// Stand-in of the engine's Mesh, MeshFilter and CombineInstance (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	// The arrays are handed out and taken in as copies, as the engine does.
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Vector2[] uvs2 = new Vector2[0];
		int[] tris = new int[0];
		Bounds box;
		// The filter that made this mesh as its own instance (MeshFilter.mesh).
		internal MeshFilter owner;

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { if (Fits(value, "normals")) norms = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { if (Fits(value, "uv")) uvs = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])uvs2.Clone(); } set { if (Fits(value, "uv2")) uvs2 = (Vector2[])value.Clone(); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				if (value.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				foreach (int i in value)
					if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				tris = (int[])value.Clone();
				RecalculateBounds();
			}
		}
		public Bounds bounds { get { return box; } }

		bool Fits(System.Array a, string what)
		{
			if (a.Length == 0 || a.Length == verts.Length) return true;
			Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			return false;
		}

		public void RecalculateBounds()
		{
			box = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in verts) box.Encapsulate(v);
		}

		// Each vertex gets the normalized sum of the face normals of the triangles using it; faces are
		// clockwise seen from the front, so (0,0,0), (0,0,1), (1,0,1) faces up.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				Vector3 face = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]).normalized;
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		// Vertex order is kept as it is.
		public void Optimize() { }

		// Replaces the mesh with the given meshes moved by their matrices, as one sub-mesh.
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> t = new List<Vector2>(), t2 = new List<Vector2>();
			List<int> tri = new List<int>();
			bool hasNormals = false, hasUv = false, hasUv2 = false;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				hasNormals |= m.norms.Length > 0;
				hasUv |= m.uvs.Length > 0;
				hasUv2 |= m.uvs2.Length > 0;
				Matrix4x4 x = ci.transform, inv = x.inverse;
				int first = v.Count;
				for (int i = 0; i < m.verts.Length; i++)
				{
					v.Add(x.MultiplyPoint3x4(m.verts[i]));
					Vector3 nm = m.norms.Length > 0 ? m.norms[i] : Vector3.zero;
					// Normals go by the inverse transpose, so they stay upright under uneven scale.
					n.Add(new Vector3(inv.m00 * nm.x + inv.m10 * nm.y + inv.m20 * nm.z,
						inv.m01 * nm.x + inv.m11 * nm.y + inv.m21 * nm.z,
						inv.m02 * nm.x + inv.m12 * nm.y + inv.m22 * nm.z).normalized);
					t.Add(m.uvs.Length > 0 ? m.uvs[i] : Vector2.zero);
					t2.Add(m.uvs2.Length > 0 ? m.uvs2[i] : Vector2.zero);
				}
				foreach (int i in m.tris) tri.Add(first + i);
			}
			verts = v.ToArray();
			norms = hasNormals ? n.ToArray() : new Vector3[0];
			uvs = hasUv ? t.ToArray() : new Vector2[0];
			uvs2 = hasUv2 ? t2.ToArray() : new Vector2[0];
			tris = tri.ToArray();
			RecalculateBounds();
		}

		// The arrays are never changed in place, so the copy can share them.
		internal Mesh Copy()
		{
			return new Mesh { verts = verts, norms = norms, uvs = uvs, uvs2 = uvs2, tris = tris, box = box };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// The filter's own instance of its mesh, copied from the shared one on first use.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
				else if (!ReferenceEquals(sharedMesh.owner, this))
				{
					Mesh copy = sharedMesh.Copy();
					copy.name = sharedMesh.name + " Instance";
					copy.owner = this;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
