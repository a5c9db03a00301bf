using UnityEngine;


public class SpawnPoint : MonoBehaviour
{
	/// <summary>
	/// Red editor marker; this component tags child transforms as spawn points.
	/// </summary>
	void OnDrawGizmos()
	{
		Color	col	= new Color(0.8f, 0f, 0f, 0.6f);
		
		Gizmos.color	= col;
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
