/*
 * Compares the player's combat accuracy with the minimum once on activation, then completes or
 * fails the goal.
 */
using UnityEngine;

//@addcomponent
public class GoalMinimumAccuracy : MissionGoal {
	public GameObject player;
	private PlayerCombat pc;
	
	public float minimumAccuracy = 0.5f;
	
	void Start() {
		pc = (PlayerCombat) player.GetComponent(typeof(PlayerCombat));
	}
	
	public override void OnActivate() {
		if(pc.accuracy >= minimumAccuracy) completed = true;
		else failed = true;
	}
}
