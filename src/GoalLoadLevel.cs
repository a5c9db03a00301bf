/*
 * Fades the screen out on activation, then loads a scene chosen by action.
 */
using UnityEngine;
using System.Collections;

public class GoalLoadLevel : MissionGoal {
	public LevelType action;
	public int loadLevelIndex;
	
	public float fadeTime = 0.3f;
	public bool customizeFirst = true;

	public override void OnActivate() {
		StartCoroutine(FadeOutAndLoad());
	}
	
	private IEnumerator FadeOutAndLoad() {
		// The fader is cleared before fading out.
		Fader.Clear();
		yield return Fader.FadeOut(fadeTime);
		if(action == LevelType.reloadCurrent) {
			LevelManager.ReloadCurrentLevel();
		} else if(action == LevelType.loadLevelNumber) {
			LevelManager.LoadLevel(loadLevelIndex);
		} else if(action == LevelType.loadMainMenu) {
			Utils.LoadScene("_MainMenu_Batcave");
		} else if(action == LevelType.loadEndScreen) {
			Utils.LoadScene("_EndScreen");
		} else {
			// Any other action value falls through to loading the next level, passing
			// customizeFirst.
			LevelManager.LoadNextLevel(customizeFirst);
		}
	}
}
