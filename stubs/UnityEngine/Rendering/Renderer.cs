// Stand-in of the engine's Renderer, MeshRenderer, LineRenderer and TrailRenderer (UnityEngine, old 3.x/4.x API), written from their callers in src/. Nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0) shared = new Material[1];
				shared[0] = value;
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading material(s) first turns each shared material into this renderer's own copy,
		// named "<name> (Instance)", as the engine does; setting them assigns them as they are.
		public Material material { get { return Instance(0); } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++) Instance(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}
		Material Instance(int i)
		{
			if (i >= shared.Length || shared[i] == null) return null;
			if (!ReferenceEquals(shared[i].owner, this))
			{
				Material copy = new Material(shared[i]);
				copy.name = shared[i].name + " (Instance)";
				copy.owner = this;
				shared[i] = copy;
			}
			return shared[i];
		}

		// The world box around the MeshFilter's mesh; without a mesh, a point at the position.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = { Vector3.zero, Vector3.forward };

		public Color startColor = Color.white;
		public Color endColor = Color.white;

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, Mathf.Max(count, 0)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}
}
