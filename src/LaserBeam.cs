using UnityEngine;

//this is a visual effect.
//whenever you fire a laser...it creates this laser beam!
public class LaserBeam : MonoBehaviour {
	//this is the renderer for our trail!
	Renderer ren;
	//we use the material's texture offset to have our trail 'move'
	float curOffset;
	
	/// <summary>
	/// Texture repeats per metre of beam; a 10 m beam at 0.2 shows the texture twice.
	/// </summary>
	public float texturePerMeter = 0.2f;
	//this is the speed of the beam animation!
	public float trailSpeed = 1.0f;
	//this is the trail's size in units!
	public float trailSize = 1.0f;

LineRenderer _line;
LineRenderer line {
	get {
		if (_line == null) {
			_line = GetComponent<LineRenderer>();
			// Vertex 0 is the source, the last vertex is the target, and animatedPointCount
			// jittered points lie between them.
			_line.SetVertexCount(2+animatedPointCount);
		}
		return _line;
	}
}

Vector3 src, dst;

	public float deviation = 0.4f;
	public int animatedPointCount = 6;

	void Start () {
		// A random start offset keeps beams created together from scrolling in step.
		curOffset = Random.value;
	}
	
	void AnimatePoints() {
		var delta = dst-src;
		Vector3 point;
		for (int i = 1; i <= animatedPointCount; ++i) {
			// Points are spread evenly between the ends: with 6 points, t runs from 1/7 to 6/7.
			float t = (float)i/(float)(animatedPointCount+1);
			point = src + delta * t; 
			// Each inner point is shifted by up to deviation in a random direction every frame,
			// which makes the beam crackle.
			point += Random.onUnitSphere * deviation;
			line.SetPosition(i, point);
		}
	}

	
	//we animate the beam every frame by changing texture offset
	void Update () {
		if (animatedPointCount > 0) {
			AnimatePoints();
		}
		line.material.mainTextureOffset = new Vector2(curOffset, 0);
		curOffset += trailSpeed*Time.deltaTime;
	}
	
	//this function positions our laser beam from one point to another
	//shootFrom = the begining of the laser beam...source where the laser was fired from
	//this just changes vert positions!
	public void SetPosition(Vector3 shootFrom, Vector3 aimAt) {
		src = shootFrom;
		dst = aimAt;

		line.SetPosition(0, src); 
		line.SetPosition(animatedPointCount+1, aimAt);
		line.material.mainTextureScale = new Vector2(Vector3.Distance(aimAt, src) * texturePerMeter, 1);
	}
	
	public static LaserBeam Create(GameObject prefab, Vector3 src, Vector3 aimAt) {
		GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		LaserBeam lb = go.GetComponent<LaserBeam>();
		lb.SetPosition(src, aimAt);
		return lb;
	}
}
