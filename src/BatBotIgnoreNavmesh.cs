/*
 * While a collider tagged playerTag is inside this trigger, the player's RobotMovement has
 * ignoreMesh set; leaving the trigger clears it.
 */
using UnityEngine;

public class BatBotIgnoreNavmesh : MonoBehaviour {

	RobotMovement movement;
	public string playerTag = "Player";

	// Use this for initialization
	void Start () {
		movement = GameObject.FindWithTag(playerTag).GetComponent<RobotMovement>();
	}
	
	
	 void OnTriggerEnter  (Collider c){
		if(c.tag == playerTag) {
			movement.ignoreMesh = true;
		}
	}
	
	void OnTriggerExit(Collider c) {
		if(c.tag == playerTag) {
			movement.ignoreMesh = false;
		}
	}
}
