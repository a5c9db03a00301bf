// Score goal that can either commit or revert score on activation

//@addcomponent
public class GoalHandleScore : MissionGoal {
	public ScoreAction action;

	/// <summary>
	/// Any action other than commit resets the score.
	/// </summary>
	public override void OnActivate() {
		if(action == ScoreAction.commitScore) Score.Commit();
		else Score.Reset();
	}
}
