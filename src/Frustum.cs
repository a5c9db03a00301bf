/*
 * Derives the near-plane edges of a symmetric perspective frustum from a vertical field of view in
 * degrees.
 */
using UnityEngine;


public struct Frustum
{
	public float top;
	public float bottom;
	public float left;
	public float right;
	public float near;
	public float far;
	
	public Frustum (float fov, float aspect, float nr, float fr)
	{
		near = nr;
		far = fr;
		
		top = near * Mathf.Tan(0.5f * fov * Mathf.Deg2Rad);
		bottom = -top;
		left = bottom * aspect;
		right = top * aspect;
	}
}
