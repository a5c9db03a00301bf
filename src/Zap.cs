using UnityEngine;
using System.Collections;

/// <summary>
/// Draws random jittering arcs over every child LineRenderer, across the target's bounding box
/// scaled down by shrink.
/// </summary>
public class Zap: MonoBehaviour {
	public GameObject target;
	public int verticesPerLine;

	//How much to shrink the bounding box
	public float shrink = 0.2f;
	//How much to deviate?
	public float deviation = 0.15f;
	//Jitter time
	public float jitterTime = 0.1f;
	//How long the arcs take to fade out after Disable
	public float delay = 0.5f;
	
	//Lines and vertices per line of a zap set up by Init
	const int initLines = 3;
	const int initVertices = 8;
	
	//Bounding box
	Bounds bbx;
	//Lines
	LineRenderer[] lines;
	//Vertices
	Vector3[,] vertices;
	
	void Start() {
		bbx = Utils.GetObjectBBX(target);
		
		// Scaling size keeps the center, so shrink 0.2 on a 5-unit box leaves a 1-unit box at the
		// same center.
		bbx.size *= shrink;
		
		lines = GetComponentsInChildren<LineRenderer>();
		// One row per child line. verticesPerLine must be at least 1 or the last-index write
		// fails.
		vertices = new Vector3[lines.Length, verticesPerLine];
		
		for (int i = 0; i < lines.Length; i++) {
			lines[i].SetVertexCount(verticesPerLine);
		}
		
		//Sounds
		ManagedAudio.GetClip("enemycapturewarp").PlayOnce(transform.position);
		
		StartCoroutine(Animate());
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
			vertices[i,0] = p1;
			vertices[i,verticesPerLine-1] = p2;
			
			//Insert intermediate vertices
			for (int j = 1; j < verticesPerLine-1; j++) {
				float interpolate = (float)j / (float)verticesPerLine;
				p = p1 + d * interpolate;
				// Offset scales with the arc's length, so a 2-unit arc with deviation 0.15 bends
				// up to 0.3 units.
				p += Random.onUnitSphere * l * deviation;
				vertices[i,j] = p;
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
				// Adds to the previous offsets, so the drift builds up over the frames until
				// MakeLine rebuilds the arc.
				vertices[i,j] += Random.onUnitSphere * bbx.size.magnitude * 0.01f;
			}
		}
	}
	
	#region Public methods
	public Coroutine Fade(float time) {
		return StartCoroutine(FadeImpl(time));
	}
	
	/**
	Sets a zap up from code on a renderer's object: the arcs go over the object itself, drawn by
	new child lines with a material of the given shader. Start then runs as for a placed zap.
	*/
	public Zap Init(Shader shader) {
		target = gameObject;
		verticesPerLine = initVertices;
		for (int i = 0; i < initLines; i++) {
			GameObject line = new GameObject("Zap line");
			line.transform.parent = transform;
			line.AddComponent<LineRenderer>().material = new Material(shader);
		}
		return this;
	}
	
	/**
	Fades the arcs out over delay seconds, then removes the zap and its lines.
	*/
	public void Disable() {
		Fade(delay);
		foreach (LineRenderer line in lines) {
			Destroy(line.gameObject, delay);
		}
		Destroy(this, delay);
	}
	#endregion
	
	IEnumerator FadeImpl(float duration) {
		// Takes the colors from the first line only, so at least one child line must exist. Every
		// line fades from these.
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
		
		// The sound stops at once, not after the fade's duration.
		ManagedAudio.GetClip("freezerloop").Stop();
		ManagedAudio.StopAllClipsInGroup("freezerzap");
		// Ends after one frame, so a caller waiting on Fade does not wait for the visual fade to
		// finish.
		yield return null;
	}

	IEnumerator Animate() {
		while (true) {
			MakeLine();
			ApplyArrays();
			
			// The fresh arc stays still for one frame before the jitter starts.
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
