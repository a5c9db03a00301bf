/*
 * Makes the target character immortal and completes the goal at once.
 */
using UnityEngine;

//@addcomponent
public class GoalImmortality : MissionGoal {

	public CharacterStatus target;

	public override void OnActivate() {
		target.immortal = true;
		completed = true;
	}
}
