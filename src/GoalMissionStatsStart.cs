/*
 * Resets the mission stats with levelTime and completes the goal at once.
 */
using UnityEngine;

//@addcomponent
public class GoalMissionStatsStart : MissionGoal {

	public float levelTime = 180;

	public override void OnActivate() {
		MissionStats.Reset(levelTime);
		completed = true;
	}
}
