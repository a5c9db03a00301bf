using UnityEngine;

//@addcomponent
public class GoalMonitorHealth : MissionGoal {
	public bool debugGUI = false;
	public CharacterStatus status;
	public MissionGoal victoryCondition;
	
	private float startTime;
	private float timePassed;
	
	public override void OnActivate() {
		startTime = Time.time;
	}
	
	void FixedUpdate() {
		if(!running) return;
		if(!completed) timePassed = Mathf.Floor(Time.time - startTime);
		// Death wins over victory when both happen in the same step.
		if(status.statusMode == StatusMode.dead) failed = true;
		//Idea: this used to trigger on HP being 0, but now the missionGoal should depend
		//on the Death Animation being finished
		else if(victoryCondition != null && victoryCondition.completed)
			completed = true;
	}
	
	void OnGUI() {
		if(!debugGUI) return;
		
		GUI.Label(new Rect(10, 150, 200, 20), "Time passed: " + timePassed);	
	}
}
