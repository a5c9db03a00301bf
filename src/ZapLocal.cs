using UnityEngine;
using System.Collections;

/// <summary>
/// Like Zap, but the box comes from the target's mesh in local space and the vertices follow the
/// target's transform.
/// </summary>
public class ZapLocal : MonoBehaviour {
	public Transform target;
	//How many vertices per line will be used
	public int verticesPerLine;

	//How much to shrink the bounding box
	public float shrink = 0.2f;
	//How much to deviate?
	public float deviation = 0.15f;
	//Jitter time
	public float jitterTime = 0.1f;
	
	//Bounding box
	Bounds bbx;
	//Lines
	LineRenderer[] lines;
	//Vertices
	Vector3[,] vertices;
	
	void Start() {
		// Mesh bounds are in the mesh's local space, so the box moves, turns and scales with the
		// target.
		bbx = target.GetComponent<MeshFilter>().sharedMesh.bounds;
		
		// Shrinks around the local center, before anything is transformed.
		bbx.size *= shrink;
		
		lines = GetComponentsInChildren<LineRenderer>();
		vertices = new Vector3[lines.Length, verticesPerLine];
		
		for (int i = 0; i < lines.Length; i++) {
			lines[i].SetVertexCount(verticesPerLine);
		}
		
		StartCoroutine(Animate());
	}
	
	Vector3 Transform(Vector3 v) {
		return target.TransformPoint(v);
	}
	
	public void Activate() {
		foreach (LineRenderer lr in lines) {
			lr.enabled = true;
		}
	}
	
	public void Deactivate() {
		foreach (LineRenderer lr in lines) {
			lr.enabled = false;
		}
	}
	
	void MakeLine() {
		for (int i = 0; i < lines.Length; i++) {
			//Random starting point
			Vector3 p1 = Utils.RandomVectorOnBox(bbx);
			//Random ending point
			Vector3 p2 = Utils.RandomVectorOnBox(bbx);
			//Direction
			Vector3 d = p2 - p1;
			//Intermediate point
			Vector3 p;
			//Length
			float l = Vector3.Distance(p1, p2);
			
			//Insert the first and last vertices
			vertices[i,0] = target.TransformPoint(p1);
			// The endpoints are stored in world space because the line positions are set directly
			// from this array.
			vertices[i,verticesPerLine-1] = target.TransformPoint(p2);
			
			//Insert intermediate vertices
			for (int j = 1; j < verticesPerLine-1; j++) {
				float interpolate = (float)j / (float)verticesPerLine;
				p = p1 + d * interpolate;
				// The bend is applied in local units before TransformPoint, so a target scaled by
				// 2 doubles it.
				p += Random.onUnitSphere * l * deviation;
				vertices[i,j] = target.TransformPoint(p);
			}
		}
	}
	
	/**
	Copy the contents of the vertices array over to lines
	*/
	void ApplyArrays() {
		for (int i = 0; i < lines.Length; i++) {
			for (int j = 0; j < verticesPerLine; j++) {
				lines[i].SetPosition(j, vertices[i,j]);
			}
		}
	}
	
	void Jitter() {
		//"Jitter" the array
		for (int i = 0; i < lines.Length; i++) {
			for (int j = 0; j < verticesPerLine; j++) {
				// The step size comes from the local box, but it is added to world-space vertices,
				// so the target's scale does not change it.
				vertices[i,j] += Random.onUnitSphere * bbx.size.magnitude * 0.01f;
			}
		}
	}
	
	#region Public methods
	public Coroutine Fade(float time) {
		return StartCoroutine(FadeImpl(time));
	}
	#endregion
	
	IEnumerator FadeImpl(float duration) {
		// Needs at least one child line. All lines fade from the first line's colors.
		Color orig0 = lines[0].startColor, orig1 = lines[0].endColor;
		float progress;
		
		new Timer(duration).Execute((float data) => {
			progress = data;
			Color col0 = Color.Lerp(orig0, Color.clear, progress), col1 = Color.Lerp(orig1, Color.clear, progress);
			
			foreach (var line in lines) {
				line.SetColors(col0, col1);
			}
			return true;
		});
		
		ManagedAudio.GetClip("freezerloop").Stop();
		ManagedAudio.StopAllClipsInGroup("freezerzap");
		// Returns after one frame while the fade keeps running. The sounds stop right away.
		yield return null;
	}

	IEnumerator Animate() {
		while (true) {
			MakeLine();
			ApplyArrays();
			
			yield return null;
			
			float start = Time.time;
			while (Time.time - start < jitterTime) {
				Jitter();
				ApplyArrays();
				
				yield return null;
			}
		}
	}
	
}
