/*
 * Spawn marker drawn in the editor as a translucent red sphere of radius 1.
 */
using UnityEngine;


public class SpawnPoint : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color	= new Color(0.8f, 0f, 0f, 0.6f);
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
