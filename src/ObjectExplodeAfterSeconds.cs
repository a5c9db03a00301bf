/*
 * Sends "Die" to this object after secondsToExplode seconds. SetTimeToExplode restarts the
 * countdown with the new delay.
 */
using System.Collections;
using UnityEngine;

public class ObjectExplodeAfterSeconds : MonoBehaviour {
	public float secondsToExplode = 2f;
	
	// Use this for initialization
	void Start () {
		StartCoroutine("CountDown");
	}
	
	public void SetTimeToExplode(float newTime) {
		secondsToExplode = newTime;
		Respawn();
	}
	
	private void Respawn() {
		// The countdown is stopped first so that only one runs at a time.
		StopCoroutine("CountDown");
		StartCoroutine("CountDown");
	}
	
	private IEnumerator CountDown() {
		yield return new WaitForSeconds(secondsToExplode);
		gameObject.SendMessage("Die",null,SendMessageOptions.DontRequireReceiver);
	}
}
