// Stand-in of the engine's Camera and CameraClearFlags (UnityEngine, old 3.x/4.x API), written from their callers in src/. Nothing is drawn.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }

	// Camera space follows the engine: the camera looks down its forward axis; screen points are
	// pixels from the bottom left of the camera's pixelRect, with z the depth along the view.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
		// The viewport, as fractions of the screen (or of the target texture).
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		float aspectValue;
		bool aspectSet;
		Matrix4x4 projection;
		bool projectionSet;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.all)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					foreach (Component c in go.components)
						if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
				}
				return null;
			}
		}

		float targetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float targetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * targetWidth, rect.y * targetHeight, rect.width * targetWidth, rect.height * targetHeight); }
			set { rect = new Rect(value.x / targetWidth, value.y / targetHeight, value.width / targetWidth, value.height / targetHeight); }
		}

		// Width over height of pixelRect unless set.
		public float aspect
		{
			get { Rect r = pixelRect; return aspectSet ? aspectValue : r.width / r.height; }
			set { aspectValue = value; aspectSet = true; }
		}

		// The perspective projection of fieldOfView, aspect and the clip planes unless set.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projectionSet) return projection;
				float f = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f), n = nearClipPlane, r = farClipPlane;
				Matrix4x4 m = new Matrix4x4();
				m.m00 = f / aspect;
				m.m11 = f;
				m.m22 = -(r + n) / (r - n);
				m.m23 = -2f * r * n / (r - n);
				m.m32 = -1f;
				return m;
			}
			set { projection = value; projectionSet = true; }
		}

		// View space as the projection takes it: x right, y up, looking down -z.
		Vector3 ToView(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3(local.x, local.y, -local.z);
		}
		Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * new Vector3(view.x, view.y, -view.z); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			Matrix4x4 p = projectionMatrix;
			float x = p.m00 * v.x + p.m01 * v.y + p.m02 * v.z + p.m03;
			float y = p.m10 * v.x + p.m11 * v.y + p.m12 * v.z + p.m13;
			float w = p.m30 * v.x + p.m31 * v.y + p.m32 * v.z + p.m33;
			Rect r = pixelRect;
			return new Vector3(r.x + (x / w + 1f) * 0.5f * r.width, r.y + (y / w + 1f) * 0.5f * r.height, -v.z);
		}

		// The point under the screen point at depth position.z: found on the line through the
		// point's near and far plane positions.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			float nx = (position.x - r.x) / r.width * 2f - 1f, ny = (position.y - r.y) / r.height * 2f - 1f;
			Matrix4x4 inv = projectionMatrix.inverse;
			Vector3 a = inv.MultiplyPoint(new Vector3(nx, ny, -1f)), b = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			float t = (position.z + a.z) / (a.z - b.z);
			return FromView(a + (b - a) * t);
		}

		// The ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(ViewportToScreenPoint(position)); }

		// Takes the other camera's settings, place and layer.
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			rect = other.rect;
			targetTexture = other.targetTexture;
			aspectValue = other.aspectValue;
			aspectSet = other.aspectSet;
			projection = other.projection;
			projectionSet = other.projectionSet;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		// Nothing is drawn.
		public void Render() { }
	}
}
