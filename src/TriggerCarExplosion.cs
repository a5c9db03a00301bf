/*
 * The first time a collider tagged playerTag enters, OnExplode is called on the ObjectExplode of
 * every listed car that is not null.
 */
using UnityEngine;

public class TriggerCarExplosion : MonoBehaviour {
	public GameObject[] carsToExplode;
	bool triggered;
	public string fireSoundID = "firecrackle";
	public string playerTag = "Player";
	
	void OnTriggerEnter(Collider c) {
		if (triggered) return;
		
		if (c.tag == playerTag) {
			triggered = true;
			foreach (GameObject o in carsToExplode) {
				if (o == null) continue;
				ObjectExplode oe = o.GetComponent<ObjectExplode>();
				oe.OnExplode();
			}
		}
	}
	
	
}
