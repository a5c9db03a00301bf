/*
 * Sends a single Die message to this object once relative collision speed exceeds
 * explodeOnVelocity, and ignores all later collisions.
 */
using UnityEngine;

public class ExplodeOnImpact : MonoBehaviour {
	
	public float explodeOnVelocity = 10f;
	
	private bool exploded;
	
	void OnCollisionEnter(Collision collision){
		if(exploded) return;
		if(collision.relativeVelocity.magnitude > explodeOnVelocity){
			gameObject.SendMessage("Die", null, SendMessageOptions.DontRequireReceiver);
			exploded = true;
		}
	}
}
