/*
 * On any collision, spawns explosionPrefab at its position and destroys itself.
 */
using UnityEngine;

public class ScatterFragment : MonoBehaviour
{
	public GameObject explosionPrefab;
	private void OnCollisionEnter()
	{
		Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		Utils.SafeDestroy(gameObject);
	}
}
