/*
 * Puts enemies that touch the puddle's trigger into the disabled AI state for a timed stun, then
 * returns them to their earlier state, while the puddle bobs along the world diagonal in each
 * physics step.
 */
using UnityEngine;
using System.Collections;

public class GluePuddle : MonoBehaviour {
	public float stunTime = 15;

private	Vector3 pos;
private bool isActive = true;

	// Use this for initialization
	void Start () {
		pos = rigidbody.position;
	}
	
	void OnTriggerEnter(Collider c) {
		if (c.gameObject.tag == "Enemy") {
			AIObject ai = c.GetComponent<AIObject>();
			if (ai != null) {
				StartCoroutine("Stun", ai);
					}
			}
		}
	
	
	void FixedUpdate () {
		// PingPong runs 0 to 1 and back over two seconds, so each axis is offset by the same
		// amount: 0.5 at Time.time 0.5 and again at 1.5.
		rigidbody.position = pos + Vector3.one * Mathf.PingPong(Time.time, 1);
		}
	
   IEnumerator Stun(AIObject ai) {
		Eyes targetEyes = ai.currentTargetEyes;
		AIState originalState = ai.state;
		ai.AttemptStateSwitch(AIState.disabled);
		// The stun lasts stunTime seconds, or until isActive turns false.
		Timer stun = new Timer(stunTime);
		while (isActive && stun) {
			yield return null;
		}
		// The Unity null check skips an AI that was destroyed during the stun. A hostile one
		// reacquires the eyes it was chasing rather than only switching state.
		if (ai) {
			if (originalState == AIState.hostile) {
				ai.OnTargetAcquired(targetEyes);
			} else {
				ai.AttemptStateSwitch(originalState);
			}
		}
			
	}
} 
