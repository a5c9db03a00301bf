using System.Collections.Generic;
using UnityEngine;

public class LODCamera : MonoBehaviour
{
	public LayerMask lodLayers;
	public bool autoInitialize = true;
	public int lodPower = 2;
	private bool initialized = false;
	
	private List<Camera> cameras;
	private LayerMask originalLayers;

	/// <summary>
	/// Takes fractions of the main camera's near-to-far span; non-LOD layers stay visible on every
	/// band camera.
	/// </summary>
	private void AddMaskCamera(LayerMask mask, float start, float end, int count)
	{
		// Remove layer from main camera
		camera.cullingMask &= ~mask.value;
		
		// Create new camera
		GameObject go = new GameObject("LOD Camera: " + Utils.ToLayerName(mask));
		Camera cam = go.AddComponent<Camera>();
		// CopyFrom comes first so the mask, depth and clip values set below override the copied
		// ones.
		cam.CopyFrom(camera);
		
		// Set culling mask to only render this layer
		cam.cullingMask = ((int)originalLayers & ~(int)lodLayers) | mask.value;

		// Depth
		cam.depth = camera.depth + 100 - count;
		cam.clearFlags = CameraClearFlags.Depth;

		// Set clipping properties
		float distance = camera.farClipPlane - camera.nearClipPlane;
		// Example: near 0.3, far 1000, two layers, lodPower 2: bands 0.3–250.2 and 250.2–1000.
		cam.nearClipPlane = camera.nearClipPlane + distance * start;
		cam.farClipPlane = camera.nearClipPlane + distance * end;

		// Parent to this camera
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	void Start()
	{
		if(autoInitialize)
		{
			Initialize();
		}
	}

	public void Initialize()
	{
		// Prevents a second call from adding duplicate cameras and storing the already-cleared
		// mask as the original.
		if(initialized)
		{
			return;
		}
		initialized = true;
		
		LayerMask[] masks = Utils.EnumerateLayers(lodLayers);
		
		float start = 0.0f;
		float end = 0.0f;
		float interval = 1.0f / masks.Length;
		int num = 0;
		
		// Store the original layers and clear the main camera's mask
		originalLayers = camera.cullingMask;
		camera.cullingMask = 0;
		
		// Iterate over the layer masks and create LOD cameras
		foreach(LayerMask mask in masks)
		{
			end = start + interval;
			
			// Create extra camera
			AddMaskCamera(mask, Mathf.Pow(start, lodPower), Mathf.Pow(end, lodPower), num++);
				
			// Setup for next one
			start += interval;
		}
	}
}
