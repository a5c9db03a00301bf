/*
 * Ignores collisions with the given active colliders. On hitting anything not tagged Player or
 * GluePuddle, it destroys itself and spawns an explosion and a puddle at the first contact.
 */
using UnityEngine;

public class GlueBlob : MonoBehaviour {
	public GameObject puddlePrefab;
	public GameObject explosionPrefab;
	
	public virtual void Init(Collider[] src)
	{
		foreach (Collider col in src)
		{
			if (col.gameObject.active)
				Physics.IgnoreCollision(collider,col);
		}
	}
	
	void OnCollisionEnter (Collision c)
	{
		if (c.gameObject.tag == "Player" || c.gameObject.tag == "GluePuddle")
			return;
		
		Utils.SafeDestroy(gameObject);
		
		Instantiate(explosionPrefab,transform.position,Quaternion.identity);
		Instantiate(puddlePrefab,c.contacts[0].point,Quaternion.identity);
	}
}
