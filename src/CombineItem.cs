/*
 * Captures a MeshFilter's shared mesh, transform, renderer and an ordering number, and turns them
 * into a world-space CombineInstance.
 */
using UnityEngine;

public class CombineItem 
{  
	public CombineItem (MeshFilter mf, int s)
	{
		mesh = mf.sharedMesh;
		transform = mf.transform;
		renderer = mf.renderer;
		sorter = s;
	}
		
	public Mesh mesh;
	public Transform transform;
	public Renderer renderer;
	public int sorter;
		
	public CombineInstance ToInstance () 
	{
			return new CombineInstance()
				{ mesh = mesh, transform = transform.localToWorldMatrix };					
	}
}
