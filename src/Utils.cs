using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//A homeless class of convenient common functions
public static class Utils 
{
	public static T PickRandom<T>(this List<T> al)
	{
		if(al == null || al.Count == 0)
			throw new Exception("list is empty");
		
		// The int Range excludes its upper bound, so i is always a valid index.
		int i = UnityEngine.Random.Range(0, al.Count);
		return al[i];
	}

	public static T PickRandomAndRemove<T>(List<T> al)
	{
		if(al == null || al.Count == 0)
			throw new Exception("list is empty");

		int i = UnityEngine.Random.Range(0, al.Count);
		T ret = al[i];
		// The caller's list shrinks by one.
		al.RemoveAt(i);
		return ret;
	}

	public static T GetComponentInParents<T> (this Transform t) where T : Component
	{
		if(t == null) return null;

		// t itself is checked before its parents, up to the root.
		T comp = t.GetComponent<T>();

		if(comp != null)
			return comp;

		else
			return GetComponentInParents<T> (t.parent);
	}

	//Convertors
	private static float feetConversion = 3.28084f;
	public static Vector3 VectorXYZ (float xyz){
		Vector3 v = new Vector3(xyz,xyz,xyz);
		return v;
	}

	//Comparators
	public static bool ApproximatelyEqual (Vector3 a, Vector3 b){
		// Each component must differ by under .01. Quaternions q and -q are the same rotation but
		// compare unequal.
		return Mathf.Abs(a.x-b.x) < .01f &&
			Mathf.Abs(a.y-b.y) < .01f &&
				Mathf.Abs(a.z-b.z) < .01f;
	}
	public static bool ApproximatelyEqual (Quaternion a, Quaternion b){
		return Mathf.Abs(a.x-b.x) < .01f &&
			Mathf.Abs(a.y-b.y) < .01f &&
				Mathf.Abs(a.z-b.z) < .01f && 
					Mathf.Abs(a.w-b.w) < .01f;
	}

	public static bool ApproximatelyEqual (Quaternion a, Quaternion b, float threshold){
		return Mathf.Abs(a.x-b.x) < threshold &&
			Mathf.Abs(a.y-b.y) < threshold &&
				Mathf.Abs(a.z-b.z) < threshold &&
					Mathf.Abs(a.w-b.w) < threshold;
	}

	public static bool ApproximatelyEqual (Vector3 a, Vector3 b, float threshold){
		return Mathf.Abs(a.x-b.x) < threshold &&
			Mathf.Abs(a.y-b.y) < threshold &&
				Mathf.Abs(a.z-b.z) < threshold;
	}

	//Vector functions
	public static Vector3 FlattenY(this Vector3 v)
	{
		v.y = 0;
		return v;
	}

	public static Vector3 RandomVectorInBox (Bounds box){
		return new Vector3(UnityEngine.Random.Range(box.min.x, box.max.x),
			UnityEngine.Random.Range(box.min.y, box.max.y),
				UnityEngine.Random.Range(box.min.z, box.max.z));
	}
	
	public static Vector3 RandomVectorOnBox (Bounds box){
		// The sphere radius is the full box diagonal, twice the centre-to-corner distance, so
		// every point starts outside the box and the clamps below push it onto a face.
		Vector3 vec = box.center + UnityEngine.Random.onUnitSphere * box.size.magnitude;
		vec.x = Mathf.Clamp (vec.x, box.min.x, box.max.x);
		vec.y = Mathf.Clamp (vec.y, box.min.y, box.max.y);
		vec.z = Mathf.Clamp (vec.z, box.min.z, box.max.z);
		return vec;
	}

	//Array functions
	
	//returns a random element.
	public static System.Object PickRandom (System.Array a){
		if (a == null || a.Length == 0)
			return null;
		
		return a.GetValue(UnityEngine.Random.Range (0, a.Length));
	}

	public static System.Object PickRandom (System.Array a, float[] odds){
		if (a == null || a.Length == 0 || a.Length != odds.Length)
			return null;
		
		// The odds are read as cumulative slices of 0..1. With odds {0.2, 0.5, 0.3} and pick 0.6,
		// the sum reaches 0.7 at index 1. If the odds total less than pick, null is returned.
		float pick = UnityEngine.Random.value;
		float accumulate = 0;
		for (int i = 0; i < odds.Length; i++) {
			accumulate += odds[i];
			if(pick < accumulate)
				return a.GetValue(i);
		}
		return null;
	}

	public static System.Object PickRandom (IList al){
		if (al == null || al.Count == 0)
			return null;
		
		int i = UnityEngine.Random.Range (0, al.Count);
		return al [i];
	}

	public static System.Object PickRandomAndRemove (IList al){
		if (al == null || al.Count == 0)
			return null;
		
		int i = UnityEngine.Random.Range (0, al.Count);
		System.Object ret = al [i];
		al.RemoveAt (i);
		return ret;
	}

	//Texture
	public static Texture2D[] SplitSpriteSheet(int width, int height, Texture2D movie){

		//Create utility
		TextureMapper m = new TextureMapper(width,height);

		//Output array
		Texture2D[] images = new Texture2D[width*height];

		//create each texture
		for (int i = 0; i < images.Length; i++) {
			images[i] = new Texture2D(movie.width/width, movie.height/height, TextureFormat.ARGB32, movie.mipmapCount > 1);
			Rect r = m.GetRect(i);
			// GetRect is read as fractions of the sheet. Tile size uses integer division, so a
			// 100-pixel sheet split 3 ways gives 33-pixel tiles. The sheet must be readable.
			Color[] pix = movie.GetPixels((int)(r.x*movie.width), (int)(r.y*movie.height), images[i].width, images[i].height);
			images[i].SetPixels(pix);
			images[i].Apply();
		}

		return images;
	}

	//Converts from a layer mask to a layer number ////ASSUMED LAYERMASK == 1 << LAYERNUMBER
	public static int ToLayerNumber(this LayerMask mask){
		// Only a mask with exactly one bit set matches. An empty or multi-layer mask falls through
		// to 0, the same as layer 0.
		for (int i = 0; i < 32; i++) {
			if(1 << i == mask)
				return i;
		}
		return 0;
	}

	//Converts from a layer mask to a string
	public static string ToLayerName (LayerMask mask){
		return LayerMask.LayerToName (Utils.ToLayerNumber (mask));
	}

	//List the layers selected in a layermask ///ASSUMED LAYERMASK == 1 << LAYERNUMBER
	public static LayerMask[] EnumerateLayers (LayerMask mask){
		List<LayerMask> layers = new List<LayerMask>();
		for (int i = 0; i < 32; i++) {
			// Yields one single-bit mask per set bit, so mask 0b1010 gives masks 2 and 8. At i =
			// 31 the shift is negative but the AND test still works.
			if(((1 << i) & mask.value) != 0){
				layers.Add ((LayerMask) (1 << i));
			}
		}
		return layers.ToArray();
	}

	//Checks if the mouse overlaps with given renderer
	public static bool CheckMouseOverlap(Camera cam, Renderer ren){
		Vector3 p = cam.ScreenToWorldPoint (Input.mousePosition);
		// Both points are flattened to z = 0 and the box depth widened, so only x and y decide
		// overlap.
		p.z = 0;
		
		Bounds box = ren.bounds;
		Vector3 c = box.center;
		c.z = 0;
		box.center = c;
		c = box.extents;
		c.z = 100;
		box.extents = c;
		return box.Contains (p);
	}

	//Gives a full angle on a 2D bivector
	public static float FullAngle (Vector3 a, Vector3 b)
	{
		a = a.normalized;
		b = b.normalized;
		
		//degrees between the two vectors
		float angle = Vector3.Angle (a, b);
		
		//a vector perpendicular to a, facing the same (counterclockwise) direction as a
		float dot = Vector3.Dot(b,Vector3.Cross(a,Vector3.up));
		
		//assuming up is a vlid direction out of the plane anyway, the vector we've calculated will either be equal or opposite to it.
		
		//if b is facing the same (counterclockwise) direction as a, return negative degrees. else return the full two pi circle
		return dot > 0 ? 360-angle : angle; 
	}

	//Access/find a layer by number/name
	public static LayerMask GetLayer (int number){
		return 1 << number;
	}

	public static LayerMask GetLayer (string name){
		// NameToLayer gives -1 for an unknown name. In C#, 1 << -1 shifts by 31, so that name maps
		// to layer 31.
		return 1 << LayerMask.NameToLayer (name);
	}

	//Flashing square wave
	public static float SquareWave (float t){
		// For negative t, t % 1 is negative and always below .5, so the wave stays 0.
		return t % 1 < .5f ? 0 : 1;
	}

	//Interpolates between two vector2s
	public static Vector2 Lerp(Vector2 from, Vector2 to, float frac){
		return new Vector2 (from.x + (to.x - from.x) * frac,
			from.y + (to.y - from.y) * frac);
	}
	
	//Interpolates between two rects
	public static Rect Lerp(Rect from, Rect to, float frac){
		Rect r = new Rect ();
		// Unlike the Vector2 overload, this one clamps, so it never extrapolates.
		frac = Mathf.Clamp (frac, 0, 1);
		r.x = from.x + (to.x - from.x) * frac;
		r.y = from.y + (to.y - from.y) * frac;
		r.width = from.width + (to.width - from.width) * frac;
		r.height = from.height + (to.height - from.height) * frac;
		return r;
	}

	// Safely destroy
	public static void SafeDestroy (GameObject go){
		// Every script of go and its children is destroyed now, so its OnDestroy runs once and at
		// once; go itself goes in the deferred Destroy at the end of the frame.
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour> (true))
			GameObject.DestroyImmediate (mb);
		GameObject.Destroy (go);
	}

	//Animation
	public static bool HasClip(Animation a, string c){
		// Matches the clip name, not the state name.
		foreach(AnimationState ans in a){
			if(ans.clip.name == c){
				return true;
			}
		}
		return false;
	}

	// Coroutine convenient ways of loading animations
	public static Coroutine PlayAnimationUntilTime (Animation m, string name, float crossIn, float normalizedTime){
		m.CrossFade (name, crossIn);
		return Coroutines.Run (WaitForAnimUntilTime (m [name],normalizedTime));
	}
	
	public static Coroutine PlayAnimation (Animation m, string name, float crossIn){
		m.CrossFade (name, crossIn);
		return Coroutines.Run (WaitForAnim (m [name]));
	}
	
	public static Coroutine  FadeOutAnimation(Animation m, string name, float duration){
		m.Blend (name, 0, duration);
		return Coroutines.Run (WaitForAnimWeight (m,name));
	}
	
	public static Coroutine PlayAndFadeOutAnimation (Animation m, string name, float crossIn, float crossOut){
		return Coroutines.Run (PlayFadeImpl (m, name, crossIn, crossOut));
	}
	
	static IEnumerator PlayFadeImpl (Animation m, string name, float crossIn, float crossOut){
		m.CrossFade(name, crossIn);
		yield return Coroutines.Run (WaitForAnim (m [name]));
		// m may have been destroyed while waiting.
		if (m) {
			m.Blend(name, 0, crossOut);
			yield return Coroutines.Run (WaitForAnimWeight (m, name));
		}
	}


    // Coroutine used to wait for an animation to end
	static IEnumerator WaitForAnim(AnimationState ans){
		// Ends when the state reaches its end, is stopped (e.g. faded out) or is gone.
		while(ans && ans.enabled && Mathf.Abs (ans.normalizedTime) < 1)
			yield return null;
	}
	
	// Coroutine used to wait for an animation to end
	static IEnumerator WaitForAnimUntilTime(AnimationState ans, float normalizedTime){
		normalizedTime = Mathf.Clamp01 (normalizedTime);
		// Ends at that time, or when the state is stopped (e.g. faded out) or gone.
		while(ans && ans.enabled && Mathf.Abs (ans.normalizedTime) < normalizedTime)
			yield return null;
	}
	
	//Coroutine used to wait for an animation fadeout to go through
	static IEnumerator WaitForAnimWeight(Animation m, string name){
		// Blend only drives the weight toward 0. Once it gets there, the weight is forced to
		// exactly 0 and the state stopped. A destroyed Animation ends the wait.
		while(m && Mathf.Abs (m[name].weight) > 0)
			yield return null;
		if(m){
			m [name].weight = 0;
			m.Stop (name);
		}
	}

    //Bounding Boxes
    //BBX functions
    public static Bounds GetEmptyBox (){
		Bounds box = new Bounds ();
		box.SetMinMax (Vector3.one*float.PositiveInfinity, Vector3.one * float.NegativeInfinity);
		return box;
	}

	public static Bounds GetCombinedBBX (Renderer[] rens){
		Bounds box = GetEmptyBox ();
		foreach (Renderer r in rens){
			box.Encapsulate (r.bounds);
		}
		return box;
	}

	public static Bounds GetObjectBBX (GameObject go){
		// Covers go's own renderers and its active children.
		Renderer[] rens = go.GetComponentsInChildren<Renderer> ();
		return GetCombinedBBX (rens);
	}

	static Bounds ExpandScreenBox (Bounds bbx, Bounds newBounds, Transform src){
		// All eight corners of the local mesh bounds are projected, because a rotated or
		// perspective-projected box has no single corner at the screen extremes.
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.min.x, newBounds.min.y, newBounds.min.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.min.x, newBounds.min.y, newBounds.max.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.min.x, newBounds.max.y, newBounds.max.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.max.x, newBounds.max.y, newBounds.max.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.max.x, newBounds.max.y, newBounds.min.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.max.x, newBounds.min.y, newBounds.min.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.max.x, newBounds.min.y, newBounds.max.z)));
		bbx.Encapsulate (Camera.main.WorldToScreenPoint (src.TransformPoint (newBounds.min.x, newBounds.max.y, newBounds.min.z)));
		
		return bbx;
	}
	
	public static Rect GetScreenBBX (GameObject go, float scale){
		MeshFilter[] mfs = go.GetComponentsInChildren<MeshFilter> ();
		Bounds bbx = GetEmptyBox ();
		foreach (MeshFilter mf in mfs) {
			bbx = ExpandScreenBox(bbx, mf.sharedMesh.bounds, mf.transform);
		}
		
		// Setting size keeps the centre, so the rect scales about its middle.
		bbx.size = bbx.size * scale;
		// Screen space has y up and GUI space has y down. With height 600 and box y 100..200, the
		// rect y is 400.
		Rect rect = new Rect (bbx.min.x, Screen.height - bbx.max.y, bbx.size.x, bbx.size.y);
		return rect;
	}

	public static Vector3 TransformToBoundsSpace (Vector3 vec, Bounds bbx){
		// Maps min to 0 and max to 1: a box at 0 with size 10 puts x = 5 at 0.5. A zero-size axis
		// divides by zero.
		return new Vector3 ((vec.x - bbx.min.x)/bbx.size.x, (vec.y - bbx.min.y)/bbx.size.y, (vec.z - bbx.min.z)/bbx.size.z);
	}

	public static Vector2 TransformToBoundsSpace (Vector2 vec, Rect bbx){
		return new Vector2 ((vec.x - bbx.xMin)/bbx.width, (vec.y - bbx.yMin)/bbx.height);
	}

	public static Vector2 TransformFromBoundsSpace (Vector2 vec, Rect bbx){
		return new Vector2 (vec.x * bbx.width + bbx.xMin, vec.y * bbx.height + bbx.yMin);
	}

	public static Rect TransformToBoundsSpace (Rect src, Rect bbx){
		Vector2 min = new Vector2 (src.xMin, src.yMin);
		Vector2 max = new Vector2 (src.xMax, src.yMax);
		min = TransformToBoundsSpace (min, bbx);
		max = TransformToBoundsSpace (max, bbx);
		return Rect.MinMaxRect (min.x, min.y, max.x, max.y);
	}

	//* Vector3 Utils, ported from utl.js
	public static Vector3 ClampVector(Vector3 v, float length){
		float l = v.magnitude;
		if(l > length){
			// Keeps direction and caps length: (6,8,0) with length 5 becomes (3,4,0).
			return v/l*length;
		}
		else{
			return v;
		}
	}

	//UV functions
	public static Vector2 FractUV (Vector2 uv, Rect uvRect){
		// Maps 0..1 into the sub-rect. With xMin 0.5, width 0.25 and uv.x 0.5, the result is
		// 0.625.
		return new Vector2 (uvRect.xMin + uv.x * uvRect.width, uvRect.yMin + uv.y * uvRect.height);
	}
	

	//Linear interpolation utility
	public static Color LerpColorArray(Color[] colors, float time){
		if (colors == null || colors.Length == 0)
			return Color.black;

		time = Mathf.Clamp01 (time);
		ArrayLerp l = new ArrayLerp (colors, time);
		return Color.Lerp (colors [l.low], colors [l.high], l.fraction);


	}
	
	//Apply one texture to all states of a GUIStyle
	public static void SetAllTextures(GUIStyle style, Texture texture){
		// Throws InvalidCastException if texture is not a Texture2D.
		style.normal.background = (Texture2D)texture;
		style.hover.background = (Texture2D)texture;
		style.active.background = (Texture2D)texture;
		style.onHover.background = (Texture2D)texture;
		style.onNormal.background = (Texture2D)texture;
		style.onActive.background = (Texture2D)texture;
		style.focused.background = (Texture2D)texture;
		style.onFocused.background = (Texture2D)texture;

	}
	
	//Apply one color to all states of a GUIStyle
	public static void SetAllColors(GUIStyle style, Color color){
		style.normal.textColor = color;
		style.hover.textColor = color;
		style.active.textColor = color;
		style.onHover.textColor = color;
		style.onNormal.textColor = color;
		style.onActive.textColor = color;
		style.focused.textColor = color;
		style.onFocused.textColor = color;
	}

	//Add and remove a single material from a renderer
	public static Material PushMaterial (Renderer r, Material m){
		// The returned entry is read back from the renderer, not m itself.
		List<Material> list = new List<Material>(r.materials);
		list.Add(m);
		r.materials = list.ToArray ();
		return r.materials[r.materials.Length - 1];
	}

	public static void PopMaterial (Renderer r){
		List<Material> list = new List<Material>(r.materials);
		// Removes the last slot and throws when the renderer has none.
		list.RemoveAt (list.Count - 1);
		r.materials = list.ToArray ();
	}

	//Displays the intersection of a ray with a sphere
	public static  Vector3 GetSphereIntersection (Vector3 p3, float r, Vector3 p1, Vector3 lineDirection){
		// Solves |p1 + u*dir - p3| = r for u, with dir unit length so a = 1. The smaller root is
		// the near hit and can be negative when p1 is inside the sphere. A miss makes the square
		// root NaN.
		Vector3 direction = lineDirection.normalized;
		Vector3 p2 = p1 + direction;
		float a = (p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y) + (p2.z - p1.z) * (p2.z - p1.z);
		float b = 2f * ((p2.x - p1.x) * (p1.x - p3.x) + (p2.y - p1.y) * (p1.y - p3.y) + (p2.z - p1.z) * (p1.z - p3.z));
		float c = p3.x * p3.x + p3.y * p3.y + p3.z * p3.z + p1.x * p1.x + p1.y * p1.y + p1.z * p1.z - 2f * (p3.x * p1.x + p3.y * p1.y + p3.z * p1.z) - r * r;
		float sqrt = Mathf.Sqrt (b * b - 4f * a * c);
		
		float u1 = (-b - sqrt) / (2f * a);
		float u2 = (-b + sqrt) / (2f * a);
		
		// For a sphere at the origin with r = 1, p1 = (0,0,-5) and dir +z: b = -10, c = 24, roots
		// 4 and 6, giving (0,0,-1).
		return p1 + (u1 < u2 ? u1 : u2)* direction;
	}

	//Frustum utilities folder
	public static UnityEngine.Matrix4x4 GetFrustumMatrix (Frustum f){
		return GetFrustumMatrix (f.bottom, f.top, f.left, f.right, f.near, f.far);
	}
	
	//old get glcamera matrix
	public static UnityEngine.Matrix4x4 GetFrustumMatrix ( float bottom,float top, float left, float right, float near, float far){
		UnityEngine.Matrix4x4 m = new UnityEngine.Matrix4x4();
		
		float x = 2 * near / (right-left);
		float y = 2 * near/ (top-bottom);
		float A = (right + left)/ (right-left);
		float B = (top + bottom)/ (top-bottom);
		float C = (far + near) / (far-near);
		float D = 2 * far * near / (far - near);
		
		m [0, 0] = x;	m [0, 1] = 0;	m [0, 2] = A;	m [0, 3] = 0;
		m [1, 0] = 0;	m [1, 1] = y;	m [1, 2] = B;	m [1, 3] = 0;
		m [2, 0] = 0;	m [2, 1] = 0;	m [2, 2] = -C;	m [2, 3] = -D;
		m [3, 0] = 0;	m [3, 1] = 0;	m [3, 2] = -1;	m [3, 3] = 0;
		
		return m;
	}
	
	//Computes the full angle from the first vector to the second on a plane defined by the third vector's normal.
	public static float FullAngle (Vector3 angleVector, Vector3 reference, Vector3 perpendicularReference)
	{
		//compute the angle between them
		Vector3 a = angleVector.normalized;
		float angle = Vector3.Angle (a, reference);
		
		//compute whether the angle is clockwise
		float dot = Vector3.Dot(a,perpendicularReference);
		
		//if b is facing the same (counterclockwise) direction as a, return negative degrees. else return the full two pi circle
		return dot < 0 ? 360-angle : angle;
	}
	
	//Read a colour off a texture given a bbx, position, and texture
	public static Color ReadTexture(Vector2 position, Rect rectangle, Texture2D image){
		position = TransformToBoundsSpace (position, rectangle);
		return image.GetPixelBilinear (position.x, 1 - position.y); // the y flip is due to us receiving it in GUI window's form
	}

	//Cyclic operator is defined only for primitive integers and floats
	public static int CyclicAdd(int val, int sum, int max){
		// C# % keeps the sign of the dividend, so a negative remainder is moved up by max. For val
		// 1, sum -3, max 5: -2 % 5 = -2, which becomes 3. The result lies in [0, max).
		val += sum;
		val %= max;
		if (val < 0) {
			val = max+val;
		
			
		}
		return val;
	}
	
	public static float CyclicAdd(float val, float sum, float max){
		val += sum;
		val %= max;
		if (val < 0) {
			val =max+val;
		
			
		}
		return val;
	}
	
	//Add a number to enum, wrapping around to first/last value at edges
	public static System.Enum CycleEnum ( System.Enum val, int inc){
		System.Array values = System.Enum.GetValues (val.GetType ());
		// With duplicate enum values, IndexOf finds the first one.
		int i = System.Array.IndexOf(values, val);
		i = Utils.CyclicAdd (i, inc, values.Length);
		return (System.Enum)values.GetValue (i);
	}
	
	
	
	//General purpose GUI functions
	
	//PullDown, a generic enum-selecting object
	public static System.Enum PullDown (string title, System.Enum val){
		GUILayout.BeginHorizontal ();
		GUILayout.Label (title, GUILayout.Width (Screen.width / 6));
		if (GUILayout.Button ("<")) {
			val = Utils.CycleEnum (val, -1);
		}
		GUILayout.Box (val.ToString (), GUILayout.Width (Screen.width / 4.5f));
		if (GUILayout.Button (">")) {
			val = Utils.CycleEnum (val, +1);
		}
		GUILayout.EndHorizontal ();
		return val;
	}
	
	//Slider with number display
	public static float Slider(string title, float val, float min, float max){
		GUILayout.BeginHorizontal ();
		GUILayout.Label (title, GUILayout.Width (Screen.width / 6));
		val = GUILayout.HorizontalSlider (val, min, max, GUILayout.Width (Screen.width / 5));
		GUILayout.Label (val.ToString ("F1"));
		GUILayout.EndHorizontal ();
		return val;
	}

	private static GUISkin _empty;
	
	//Shortened way of accessing the empty skin.
	public static GUISkin emptySkin{
		get{
			if(_empty == null){
				// A copy of the skin active on first access is kept, so the changes below leave that
				// skin as it was. GUI.skin is only readable inside OnGUI.
				_empty = (GUISkin)GameObject.Instantiate(GUI.skin);
				_empty.customStyles = new GUIStyle[] {
					new GUIStyle (GUIStyle.none) { name = "verticalscrollbardownbuttonthumb"},
					new GUIStyle (GUIStyle.none) { name = "verticalscrollbardownbuttonupbutton"},
					new GUIStyle (GUIStyle.none) { name = "verticalscrollbardownbuttonthumb"},
					new GUIStyle (GUIStyle.none) { name = "verticalscrollbardownbuttondownbutton"},
					new GUIStyle (GUIStyle.none) { name = "horizontalscrollbardownbuttonthumb" },
					new GUIStyle (GUIStyle.none) { name = "horizontalscrollbardownbuttonupbutton" },
					new GUIStyle (GUIStyle.none) { name = "horizontalscrollbardownbuttonthumb" },
					new GUIStyle (GUIStyle.none) { name = "horizontalscrollbardownbuttondownbutton" },
				};
				
				_empty.verticalScrollbar = GUIStyle.none;
				_empty.verticalScrollbarThumb = GUIStyle.none;
				_empty.verticalScrollbarUpButton = GUIStyle.none;
				_empty.verticalScrollbarDownButton = GUIStyle.none;
				_empty.horizontalScrollbar = GUIStyle.none;
				_empty.horizontalScrollbarThumb = GUIStyle.none;
				_empty.horizontalScrollbarLeftButton = GUIStyle.none;
				_empty.horizontalScrollbarRightButton = GUIStyle.none;
				
			}
			return _empty;
		}
	}

	public static void SetEmptySkin(){
		// The skin is only assigned on the first call. Once _empty is set, this does nothing.
		if (_empty == null)
			GUI.skin = emptySkin;
	}
	
	//A stat bar with clipping style. size controls TEXTURE size, window controls bar size.
	///Percentage is a point on a range from 0 (empty/left) to 1 (full/right) .
	public static void SimpleStatBar (Rect bar, Texture barTexture, float statPercentage, DrainDirection dir){
		
		Rect src = bar;
		Vector2 scrollSrc = Vector2.zero;
		switch (dir) {
		case DrainDirection.right:
			// The window src keeps only the remaining part of the bar, and scrollSrc shifts the
			// texture by the same amount. With width 200 and stat 0.25, src starts 150 in and is
			// 50 wide, showing the texture's right quarter.
			src.x += src.width * (1 - statPercentage);
			scrollSrc.x += src.width * (1 - statPercentage);
			src.width *= statPercentage;
			break;
		case DrainDirection.left:
			src.width *= statPercentage;
			break;
		case DrainDirection.down:
			src.y += src.height * (1 - statPercentage);
			scrollSrc.y += src.height * (1 - statPercentage);
			src.height *= statPercentage;
			break;
		case DrainDirection.up:
			src.height *= statPercentage;
			break;
		}
		
		//start drawing
		bar.x = 0;
		bar.y = 0;
		
		GUI.skin = Utils.emptySkin;
		
		if (dir == DrainDirection.down || dir == DrainDirection.up) {
			GUI.BeginScrollView (src, scrollSrc, bar);
		} else {
			GUI.BeginScrollView (src, scrollSrc, bar, GUIStyle.none, GUIStyle.none);
		}
		
		GUI.DrawTexture (bar, barTexture);
		
		GUI.EndScrollView ();
	}
	
	//Get a material's color, supporting (limited) different shaders
	public static Color GetColor (Material m){
		// _Color is preferred over _TintColor. Color.clear means neither exists, and SetColor then
		// does nothing.
		if (m.HasProperty ("_Color")) {
			return m.GetColor ("_Color");
		} else if (m.HasProperty ("_TintColor")) {
			return m.GetColor ("_TintColor");
		}
		
		return Color.clear;
	}
	
	//Set a material's color, supporting (limited) different shaders
	public static void SetColor (Material m, Color c){
		if (m.HasProperty ("_Color")) {
			m.SetColor ("_Color", c);
		} else if (m.HasProperty ("_TintColor")) {
			m.SetColor ("_TintColor", c);
		}
	}
	

	public static IEnumerator MultiRendererFade (Renderer[] rens, float duration, float destinationAlpha){
		Color[] dest = new Color[rens.Length];
		Color[] start = new Color[rens.Length];
		for (int i = 0; i < rens.Length; i++) {
			// Start and target differ only in alpha.
			dest [i] = rens [i].material.color;
			start [i] = rens [i].material.color;
			dest [i].a = destinationAlpha;
		}
		
		Timer t = new Timer (duration);
		while (!t.expired) {
			for (int i = 0; i < rens.Length; i++) {
				SetColor(rens[i].material, Color.Lerp(start[i], dest[i], t.progress));
			}

			yield return null;
		}
		
		// The loop's last write happens before the timer completes, so the exact target alpha is
		// set here. Destroyed renderers are skipped.
		foreach (Renderer r in rens) {
			if (r){
				Color c = GetColor (r.material);
				c.a = destinationAlpha;
				SetColor (r.material, c);
			}
		}
	}
	
	//ASYNCHRONOUS SCENE LOADING/////////////////////////////////////////////////////////
	// Convience functions to load scenes in coroutines
	public static Coroutine LoadScene (string scene){
		return Coroutines.Run (LoadSceneImpl (scene));
	}
	
	static IEnumerator LoadSceneImpl (string scene){
		// Waits until the scene's data can be loaded, then loads it in one step.
		while (!Application.CanStreamedLevelBeLoaded (scene))
			yield return null;
		
		Application.LoadLevel (scene);
	}
	
	//Load scene by number
	public static Coroutine LoadScene(int scene){
		return Coroutines.Run (LoadSceneImpl (scene));
	}
	
	static IEnumerator LoadSceneImpl (int scene){
		while(!Application.CanStreamedLevelBeLoaded(scene))
			yield return null;
		
		Application.LoadLevel (scene);
	}
	
	// YET MORE MATH CONVENIENCES
	public static Vector3 SlerpAngleSpeed (Vector3 from, Vector3 to, float maxAngleSpeed){
		// t is one frame's share of the remaining angle, so rotation is capped at maxAngleSpeed
		// degrees per second. At 90 degrees apart, speed 45 and dt 0.02, t = 0.01. When already
		// aligned, t becomes infinite and Slerp clamps it to 1.
		return Vector3.Slerp (from, to, (Time.deltaTime * maxAngleSpeed) / Vector3.Angle (from, to));
	}
	
	public static Quaternion SlerpAngleSpeed (Quaternion from, Quaternion to, float maxAngleSpeed){
		return Quaternion.Slerp (from, to, (Time.deltaTime * maxAngleSpeed) / Quaternion.Angle (from, to));
	}
	
	// My OWN COPY OF FIND IN CHILD'S WITH TAG
	//Reccursively searches through gameobject's children for means of finding a gameobject with a given tag
	
	public static GameObject FindTagged (GameObject obj, string name){
		if (!obj)
			return null;
		
		// Depth-first, with obj itself checked first. The first match in that order wins.
		if (obj.tag == name)
			return obj;
		
		foreach (Transform trans in obj.transform) {
			GameObject tar = FindTagged (trans.gameObject, name);
			if (tar)
				return tar;
		}
		
		return null;
	}
	
	public static List<GameObject> FindAllTagged (GameObject obj, string name){
		List<GameObject> list = new List<GameObject> ();
		FindAllTagged (list, obj, name);
		return list;
	}
	
	static void FindAllTagged ( List<GameObject> list, GameObject obj, string name){
		if (!obj)
			return;
		
		if (obj.tag == name) {
			list.Add (obj);
		}
		
		foreach (Transform trans in obj.transform) {
			FindAllTagged (list, trans.gameObject, name);
		}
	}
	
	//Same thing as above, using names
	public static GameObject Find (GameObject obj, string name){
		if (!obj)
			return null;
		
		if (obj.name == name)
			return obj;
		
		foreach (Transform trans in obj.transform) {
			GameObject tar = Find (trans.gameObject, name);
			if (tar)
				return tar;
		}
		
		return null;
	}
	
	public static GameObject GetGameObjectWithLayerInParents(Transform t, int layerNumber){
		if(t == null) return null;
		
		if(t.gameObject.layer == layerNumber){
			return t.gameObject;
		}
		else{
			return GetGameObjectWithLayerInParents (t.parent, layerNumber);
		}
	}
	
	//Entity graph query crap
	
	public static bool HasParent(Transform obj, Transform possibleParent){
		// obj counts as its own parent.
		for(Transform t = obj; t != null; t = t.parent){
			if(t == possibleParent)
				return true;
		}
		
		return false;
	}
	
	
	public static void ComputeOrthonormalBasis(Vector3 forward, out Vector3 up, out Vector3 right){
		Vector3 arbitraryVector = - Vector3.up;
		// When forward is near vertical, -up would be almost parallel to it and the cross product
		// near zero, so -forward is used instead.
		if(Mathf.Abs (forward.x) < .01f && Mathf.Abs (forward.z) < .01f)
			arbitraryVector = - Vector3.forward;
		
		// Right is normalised, so a unit forward gives unit vectors. Forward (0,0,1) gives right
		// (1,0,0) and up (0,1,0).
		right = Vector3.Cross (forward, arbitraryVector).normalized;
		up = Vector3.Cross (forward, right);
	}
	
	public static Vector2 ToYPlane (Vector3 v){
		return new Vector2 (v.x, v.z);
	}
	
	//From MECollider; converts from meters to feet
	public static float ToFeet(float meters){
		// 3.28084 feet per metre, so 10 m is 32.8084 ft.
		return meters * feetConversion;
	}
	
	public static float ToMeters(float feet){
		return feet / feetConversion;
	}
}
