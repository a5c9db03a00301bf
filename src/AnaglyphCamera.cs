using UnityEngine;
using System.Collections;		// Non generic IEnumerator

using System.Collections.Generic;	//  ...Generic variant.

/// <summary>
/// Renders the scene through two offset eye cameras into textures, then composites them over this
/// camera. The left eye goes into the red channel, the right eye into green and blue.
/// </summary>
public class AnaglyphCamera : MonoBehaviour  {

	public LayerMask lodLayers;
	LayerMask original;
	                                                        
	public float eyeDistance = 0.03f;
	public float focalDistance = 10.0f;
	public bool addGUILayer = true;
	
	List<Camera> controlled;
	
	// buffers
	RenderTexture leftEyeRT;
	RenderTexture rightEyeRT;
	
	// cameras
	GameObject leftEye;
	GameObject rightEye;
	
	Material anaglyphMat = new Material(@"Shader ""Hidden/Anaglyph""{    Properties    {        _LeftTex (""Left (RGB)"", RECT) = ""white"" {}        _RightTex (""Right (RGB)"", RECT) = ""white"" {}    }    Category    {        ZWrite Off        SubShader        {            Pass            {               ColorMask R               Cull Off              SetTexture [_LeftTex]               {                   Combine texture               }           }           Pass            {               ColorMask GB               Cull Off               SetTexture [_RightTex]               {                   Combine texture               }           }       }    }}");
	
	// whether we're running or not                                                        
	bool running;
	bool initialized;
	
      
	/// <summary>
	/// Builds an off-axis perspective matrix in the OpenGL frustum form. right must differ from
	/// left, top from bottom, and far from near. With left -1, right 1 and near 1, x is 1 and a is
	/// 0.
	/// </summary>
	Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
	{
		float    x =  2.0F * near / (right - left);
		float    y =  2.0F * near / (top - bottom);
		float    a =  (right + left) / (right - left);
		float    b =  (top + bottom) / (top - bottom);
		float    c = -(far + near) / (far - near);
		float    d = -(2.0F * far * near) / (far - near);
		float    e = -1.0F;
		Matrix4x4 m = new Matrix4x4();
		
		m[0,0] = x;  m[0,1] = 0;  m[0,2] = a;  m[0,3] = 0;
		m[1,0] = 0;  m[1,1] = y;  m[1,2] = b;  m[1,3] = 0;
		m[2,0] = 0;  m[2,1] = 0;  m[2,2] = c;  m[2,3] = d;
		m[3,0] = 0;  m[3,1] = 0;  m[3,2] = e;  m[3,3] = 0;
		
		return m;
	}
	
	Matrix4x4 projectionMatrix(bool isLeftEye)                                   
	{  
	    float left, right, n;
		float angle = GetComponent<Camera>().fieldOfView / 180.0f * Mathf.PI;
		float a = GetComponent<Camera>().aspect;
		
		// n is half the near-plane height. A field of view of 60 and near 0.3 give 0.3 × tan 30°,
		// about 0.173.
		n = GetComponent<Camera>().nearClipPlane * Mathf.Tan(angle * 0.5f);
		// Shifting each frustum by eyeDistance × near / focalDistance makes the two views meet at
		// focalDistance. With near 0.3, focal 10 and eye 0.03, the shift is 0.0009, which grows to
		// 0.03 at distance 10 and cancels the eye's offset.
		float convAsym = GetComponent<Camera>().nearClipPlane / focalDistance;
		if (isLeftEye) {
			left = -a * n + eyeDistance * convAsym;
			right = a * n + eyeDistance * convAsym;
		} else {
			left = -a * n - eyeDistance * convAsym;
			right = a * n - eyeDistance * convAsym;
		}
	    return PerspectiveOffCenter(left, right, -n, n, GetComponent<Camera>().nearClipPlane, GetComponent<Camera>().farClipPlane);
	}
	
	
	// Initialize the cameras
	void Initialize() {
		// Runs once. The eye cameras and textures are reused on later enables, so later changes to
		// eyeDistance, focalDistance, field of view or screen size are not picked up.
		if (!initialized) {
			// set up controlled
			controlled = new List<Camera>();
		
			initialized = true;
			running = false;
			
			// camera creation
			if (addGUILayer) {
				leftEye = new GameObject("leftEye", typeof(Camera), 
					typeof(GUILayer));
				rightEye = new GameObject("rightEye", typeof(Camera), 
					typeof(GUILayer));
			} else {
				leftEye = new GameObject("leftEye", typeof(Camera));
				rightEye = new GameObject("rightEye", typeof(Camera));
			}
			                                                           
			// copy and texturize
			leftEye.GetComponent<Camera>().CopyFrom(GetComponent<Camera>());
			rightEye.GetComponent<Camera>().CopyFrom(GetComponent<Camera>());
			leftEyeRT = new RenderTexture(Screen.width, Screen.height, 24);
			rightEyeRT = new RenderTexture(Screen.width, Screen.height, 24);
			
			leftEye.GetComponent<Camera>().targetTexture = leftEyeRT;
			rightEye.GetComponent<Camera>().targetTexture = rightEyeRT;
			anaglyphMat.SetTexture("_LeftTex", leftEyeRT);
			anaglyphMat.SetTexture("_RightTex", rightEyeRT);
			
			// Lower depths make both eyes render before this camera, so the textures are filled
			// when OnPostRender composites them.
			leftEye.GetComponent<Camera>().depth = GetComponent<Camera>().depth-2;
			rightEye.GetComponent<Camera>().depth = GetComponent<Camera>().depth-1;
			
			
			// Eyes sit eyeDistance to either side along local x, 0.06 apart by default. Parenting
			// below keeps them following this camera.
			leftEye.transform.position = transform.position + transform.TransformDirection(-eyeDistance,0,0);
			rightEye.transform.position = transform.position + transform.TransformDirection(eyeDistance,0,0);
			leftEye.transform.rotation = transform.rotation;
			rightEye.transform.rotation = transform.rotation;
			leftEye.GetComponent<Camera>().projectionMatrix = projectionMatrix(true);
			rightEye.GetComponent<Camera>().projectionMatrix = projectionMatrix(false);                

			leftEye.transform.parent = transform;
			rightEye.transform.parent = transform;
      	    
			// original information
			original = GetComponent<Camera>().cullingMask;
			
			// A LayerMask value of 0 means no layers are chosen, so no LOD cameras are added.
			if (lodLayers.value != 0) {
				// attach LOD cameras
				LODCamera lodcam = leftEye.AddComponent<LODCamera>();
				lodcam.lodLayers = lodLayers;
				lodcam.Initialize();
			
				lodcam = rightEye.AddComponent<LODCamera>();
				lodcam.lodLayers = lodLayers;
				lodcam.Initialize();
			}
			
			// build controlled camera list
			controlled.AddRange(
				leftEye.GetComponentsInChildren<Camera>());
            // GetComponentsInChildren includes each eye's own camera plus any child cameras, and
            // all are switched on and off together.
            controlled.AddRange(
            	rightEye.GetComponentsInChildren<Camera>());
		}
	}
	
	IEnumerator DoEnable() {
		while(true) {
			Initialize();
			
			if(running) {
				yield break;
			}
		
			// okay, we're basically set up at this point
			running = true;
		
			// slave the side cameras to us
			foreach(Camera cam in controlled) {
				cam.enabled = true;
			}
	
			// turn off our own camera
			GetComponent<Camera>().cullingMask = 0;
			GetComponent<Camera>().backgroundColor = new Color(0,0,0,0);
			GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;
		
			yield break;
		}
	}

	// only actually do stuff when the camera is enabled.
	void OnEnable () {
		// we make sure we only get turned on when everything is available,
		// which might not be the case when Unity is loading us, setting up,
		// all that stuff (seems to throw an exception if you wait until next
		// frame, this double check makes sure it doesn't explode when someone
		// is in-editor and hits 'play')
		StartCoroutine(DoEnable());
	}
	
	// Cleanup.
	void OnDisable () {
		// Nothing was changed if DoEnable never ran.
		if(!running) {
			return;
		}
		
		running = false;
		
		if(leftEye) {
			// reset visibility from slaves
			GetComponent<Camera>().cullingMask = original;
			// The eye cameras copied this camera's settings before they were overwritten, so they
			// hold the values to restore.
			GetComponent<Camera>().backgroundColor = leftEye.GetComponent<Camera>().backgroundColor;
			GetComponent<Camera>().clearFlags = leftEye.GetComponent<Camera>().clearFlags;
		
			// shut off slaves
			foreach(Camera cam in controlled) {
				cam.enabled = false;
			}
		}
	}
	
	void DrawQuad() 
	{
		GL.Begin (GL.QUADS);
		GL.TexCoord2 (0, 0); GL.Vertex3 (0, 0, 0);
		GL.TexCoord2 (1, 0); GL.Vertex3 (1, 0, 0);
		GL.TexCoord2 (1, 1); GL.Vertex3 (1, 1, 0);
		GL.TexCoord2 (0, 1); GL.Vertex3 (0, 1, 0);
		GL.End ();
	}
	
	// Because of the way Unity deals with buffers, this needs to be used
	// to merge the two eye buffers.
	void OnPostRender() {
		if(!running) {
			return;
		}
	
		// shove both our buffers in, slowly
		
		// now do some weird gl stuff
		GL.PushMatrix ();
           // LoadOrtho maps 0..1 to the whole viewport, so DrawQuad covers the screen. Pass 0
           // writes only red, and pass 1 writes only green and blue.
           GL.LoadOrtho ();                                    
           anaglyphMat.SetPass (0);
           DrawQuad ();
		GL.PopMatrix ();
		
		GL.PushMatrix ();
           GL.LoadOrtho ();                                    
           anaglyphMat.SetPass (1);
           DrawQuad ();	
		GL.PopMatrix ();
	}
}
