/*
 * Draws a minimap texture of the track and overlays moving markers in the immediate-mode GUI.
 * Either SetMap overload sizes a squared, padded world rectangle from waypoints or road nodes and
 * copies it into the serialisable gameBounds. It then paints the route into a new texture, outer
 * brush first and inner brush over it. OnGUI maps each registered transform into that rectangle
 * and draws its indicator rotated by heading. The private bounds read by OnGUI is set only by
 * SetMap, and Register needs the list created in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SerializedBounds {
	public Vector3 center;
	public Vector3 size;
}

/// <summary>
/// One tracked marker: the transform followed, its tint and the texture drawn for it.
/// </summary>
class Register {
	public Transform transform;
	public Color color;
	public Texture2D indicator;
	
	public Register(Transform t, Color c, Texture2D indi) {
		transform = t; color = c; indicator = indi;
	}
}

public class MinimapControl : MonoBehaviour {

	public bool renderInGUI;
	public bool showBox;

	public Rect guiRect;
	public Vector2 size;
	public Texture2D map;
	public Texture2D indicator;
	public Texture2D innerBrush;
	public Texture2D outerBrush;
	public SerializedBounds gameBounds;

	public Color minimapColor;

	private Bounds bounds;

	private List<Register> registered;
		
	private void Awake() {
		registered = new List<Register>();
	}
	
	public void Register(Transform t, Color c, Texture2D indi) {
		// A null indicator falls back to the component's default indicator.
		registered.Add(new Register(t, c, (indi != null)?indi:indicator));
	}

	private void OnGUI() {

		if (!renderInGUI) return;

		if (showBox) GUI.Box(guiRect, "");

		GUI.color = minimapColor;
		GUI.DrawTexture(guiRect, map);

		foreach (Register reg in registered) {
			// posInMap is used as a 0..1 fraction of the bounds. z is flipped because GUI y grows
			// downward, e.g. z 0.25 in a rect at y 0 with height 200 lands at y 150.
			Vector3 posInMap = Utils.TransformToBoundsSpace(reg.transform.position, bounds);
			int x = (int)(guiRect.x + posInMap.x * guiRect.width);
			int y = (int)(guiRect.y + (1 - posInMap.z) * guiRect.height);
			
			Rect rect = new Rect(x - reg.indicator.width / 2, y - reg.indicator.height / 2, reg.indicator.width, reg.indicator.height);
			
			GUI.color = reg.color;
			
			float heading = reg.transform.rotation.eulerAngles.y;
			Vector2 pivotPoint = new Vector2(x, y);
			// RotateAroundPivot changes GUI.matrix, which is reset after each marker so rotations
			// do not accumulate.
			GUIUtility.RotateAroundPivot(heading, pivotPoint);
			GUI.DrawTexture(rect, reg.indicator);
			GUI.matrix = Matrix4x4.identity;
			
		}
	}

	/// <summary>
	/// Depth-first walk over next and alternative links; the visited list keeps loops in the track
	/// from recursing forever.
	/// </summary>
	private void GetBounds(Waypoint start, List<Waypoint> visited) {
		visited.Add(start);
		bounds.Encapsulate(start.transform.position);
		if (start.next != null && !visited.Contains(start.next)) GetBounds(start.next, visited);
		if (start.alternative != null && !visited.Contains(start.alternative)) GetBounds(start.alternative, visited);
	}

	private void DrawPoint(Vector2 pos, Texture2D brush) {

		int x = (int)pos.x;
		int y = (int)pos.y;
		if (brush != null) {
			x -= brush.width / 2;
			y -= brush.height / 2;
			for (int i = 0; i < brush.width; ++i) {
				for (int j = 0; j < brush.height; ++j) {
					// Brush pixels falling outside the texture are skipped.
					if (x + i < 0 || x + i >= size.x) continue;
					if (y + j < 0 || y + j >= size.y) continue;
					Color before = map.GetPixel(x + i, y + j);
					Color brushColor = brush.GetPixel(i,j);
					// Alpha blend: a brush pixel with alpha 0.25 keeps 75 percent of the old
					// colour and adds 25 percent of its own.
					Color now = before * (1.0f - brushColor.a) + brushColor * brushColor.a;
					map.SetPixel(x + i, y + j, now);
				}
			}
		} else {
			map.SetPixel(x, y, Color.white);
		}
	}

	private void DrawLine(int fromX, int fromY, int toX, int toY, Texture2D brush) {
		Vector2 from = new Vector2(fromX, fromY);
		Vector2 to = new Vector2(toX, toY);
		// Takes floor(length) steps and places a point at each fraction i/steps. The end point
		// itself is therefore not drawn, and lines shorter than one pixel draw nothing; from (0,0)
		// to (10,0) it paints x = 0 to 9.
		for (int i = 0; i < (int)(to-from).magnitude; ++i) {
			DrawPoint(Utils.Lerp(from, to, i / (float)(int)(to-from).magnitude), brush);
		}
	}

	private void DrawTexture(Waypoint start, List<Waypoint> visited, Texture2D brush) {
		visited.Add(start);
		bounds.Encapsulate(start.transform.position);
		// The edge is drawn even when the next waypoint was already visited; only the recursion is
		// skipped, so edges that close a loop still appear.
		if (start.next != null) {
			Vector3 p0 = Utils.TransformToBoundsSpace(start.transform.position, bounds);
			Vector3 p1 = Utils.TransformToBoundsSpace(start.next.transform.position, bounds);
			DrawLine((int)(p0.x * size.x), (int)(p0.z * size.y), (int)(p1.x * size.x), (int)(p1.z * size.y), brush);
			if (!visited.Contains(start.next)) DrawTexture(start.next, visited, brush);
		}
		if (start.alternative != null) {
			Vector3 p2 = Utils.TransformToBoundsSpace(start.transform.position, bounds);
			Vector3 p3 = Utils.TransformToBoundsSpace(start.alternative.transform.position, bounds);
			DrawLine((int)(p2.x * size.x), (int)(p2.z * size.y), (int)(p3.x * size.x), (int)(p3.z * size.y), brush);
			if (!visited.Contains(start.alternative)) DrawTexture(start.alternative, visited, brush);
		}
	}
	
	public void SetMap(Waypoint start) {

		// draw map
		map = new Texture2D((int)size.x,(int)size.y,TextureFormat.ARGB32,false);
		map.wrapMode = TextureWrapMode.Clamp;

		bounds = Utils.GetEmptyBox();
		GetBounds(start, new List<Waypoint>());

		Vector3 bsize = bounds.size;
		// Pads the shorter horizontal side so the bounds become square and the map is not
		// distorted, e.g. 100 by 60 becomes 100 by 100; Expand adds its amount to the size.
		if (bsize.x > bounds.size.z) bounds.Expand(new Vector3(0, 0, bounds.size.x - bounds.size.z));
		else bounds.Expand(new Vector3(bounds.size.z - bounds.size.x, 0, 0));

		// Adds 15 percent to each size, a margin of 7.5 percent on each side, so a 100 by 100 area
		// becomes 115 by 115.
		bounds.Expand(new Vector3(bounds.size.x * 0.15f, 0, bounds.size.z * 0.15f));
		
		gameBounds = new SerializedBounds();
		gameBounds.center = bounds.center;
		gameBounds.size = bounds.size;

		// The outer brush pass runs first so the inner pass paints on top of it.
		DrawTexture(start, new List<Waypoint>(), outerBrush);
		DrawTexture(start, new List<Waypoint>(), innerBrush);
		
		map.Compress(true);
		map.Apply();
	}

	private void DrawNodes(RoadNode[] allNodes, Texture2D brush) {
		foreach (RoadNode node in allNodes) {
			Vector3 origin = node.transform.position;
			Vector3 transOrigin = Utils.TransformToBoundsSpace(origin, bounds);
			List<Vector3> ends = node.GetDataList<Vector3>("ConnectionPoint");
			ends.Sort(new ConnectionOrdering(transOrigin));
			
			for (int i = 0; i < ends.Count; ++i) {
				int j = ((i+1) % ends.Count);
				Vector3 p0 = Utils.TransformToBoundsSpace(ends[i], bounds);
				Vector3 p1 = Utils.TransformToBoundsSpace(ends[j], bounds);
				// Each edge between adjacent connection points is drawn in bounds space as a
				// Bezier bent toward the node by sharpness, split into segments - 1 straight
				// pieces. With 5 segments the step is 0.25 and four pieces are drawn.
				Bezier curve = new Bezier(p0, p0 + (transOrigin - p0) * node.sharpness, p1 + (transOrigin - p1) * node.sharpness, p1);
				float at = 0;
				float seg = 1 / ((float)node.segments - 1);
				for (int k = 0; k < node.segments-1; ++k) {
					Vector3 left = curve.Evaluate(at);
					Vector3 right = curve.Evaluate(at+seg);
					DrawLine((int)(left.x * size.x), (int)(left.z * size.y), (int)(right.x * size.x), (int)(right.z * size.y), brush);
					at += seg;
				}
			}
		}
	}

	private void DrawConnections(RoadNode[] allNodes, Texture2D brush) {
		foreach (RoadNode node in allNodes) {
			List<RoadNode> neighbourRef = node.GetDataList<RoadNode>("Node");
			foreach (RoadNode neighbour in neighbourRef) {
				// Each neighbour pair appears in both nodes' lists; comparing instance IDs draws
				// the link only once.
				if (node.GetInstanceID() < neighbour.GetInstanceID()) {
					Vector3 p0 = Utils.TransformToBoundsSpace((Vector3)node.DataOf(neighbour)["ConnectionPoint"], bounds);
					Vector3 p1 = Utils.TransformToBoundsSpace((Vector3)neighbour.DataOf(node)["ConnectionPoint"], bounds);
					DrawLine((int)(p0.x * size.x), (int)(p0.z * size.y), (int)(p1.x * size.x), (int)(p1.z * size.y), brush);
				}
			}
		}
	}
	
	public void SetMap(RoadNode start) {
		
		// draw map
		map = new Texture2D((int)size.x,(int)size.y,TextureFormat.ARGB32,false);
		map.wrapMode = TextureWrapMode.Clamp;
		
		bounds = Utils.GetEmptyBox();
		// Bounds cover node positions only; the squaring and 15 percent margin below match the
		// waypoint overload.
		foreach (RoadNode node in FindObjectsOfType(typeof(RoadNode))) {
			bounds.Encapsulate(node.transform.position);
		}

		Vector3 bsize = bounds.size;
		if (bsize.x > bounds.size.z) bounds.Expand(new Vector3(0, 0, bounds.size.x - bounds.size.z));
		else bounds.Expand(new Vector3(bounds.size.z - bounds.size.x, 0, 0));
		
		bounds.Expand(new Vector3(bounds.size.x * 0.15f, 0, bounds.size.z * 0.15f));
		
		gameBounds = new SerializedBounds();
		gameBounds.center = bounds.center;
		gameBounds.size = bounds.size;
		
		// Both outer passes run before both inner passes, so the inner brush covers the outer one
		// at junctions and links alike.
		DrawNodes((RoadNode[])FindObjectsOfType(typeof(RoadNode)), outerBrush);
		DrawConnections((RoadNode[])FindObjectsOfType(typeof(RoadNode)), outerBrush);
		
		DrawNodes((RoadNode[])FindObjectsOfType(typeof(RoadNode)), innerBrush);
		DrawConnections((RoadNode[])FindObjectsOfType(typeof(RoadNode)), innerBrush);
		
		map.Compress(true);
		map.Apply();
	}
	
	/// <summary>
	/// Creates a GameObject named "Minimap" under parent and returns the new component.
	/// </summary>
	public static MinimapControl Create(Transform parent) {
		GameObject obj = new GameObject("Minimap");
		obj.transform.parent = parent;
		return (MinimapControl)obj.AddComponent(typeof(MinimapControl));
	}
}
