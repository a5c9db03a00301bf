/*
 * Spins the object about its local z axis at speed degrees per second.
 */
using UnityEngine;

public class ItemPickupAnimator : MonoBehaviour {
	public float speed = 50;
	
	void Update () {
		transform.Rotate(0,0, Time.deltaTime * speed);
	}
}
