/*
 * Stops the particle emitter one second after the object starts.
 */
using UnityEngine;
using System.Collections;

public class CleanupDebris : MonoBehaviour {
	float timeToDeath = 1.0f;
	
	IEnumerator Start () {
		yield return new WaitForSeconds (timeToDeath);
		particleEmitter.emit = false;
	}
}
