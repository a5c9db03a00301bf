/*
 * Draws a magenta wire sphere of the given radius around the object in the editor.
 */
using UnityEngine;

public class DrawGizmoSphere : MonoBehaviour {
	public float radius = 10f;
	
	
	void OnDrawGizmos() {
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere (transform.position, radius);
	}

}
