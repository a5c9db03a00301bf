/*
 * Closes a mission with a results screen. Activation hides HUD-tagged objects, pauses through
 * MouseManager and finishes the stats. It saves the current level score as the capture score, then
 * adds the time and accuracy bonuses and commits. While running, OnGUI draws one table row for
 * each entry and sums the bonuses. The main-menu or continue button completes the goal. The
 * next-mission button sets failed instead. Deactivation unpauses.
 */
using UnityEngine;

[System.Serializable]
public class ResultTableEntry {
	public DataType type;
	public string text;
	public Texture2D icon;
	public bool hasPlus;
}


//@addcomponent
public class GoalMissionStatsEnd : MissionGoal {
	public float fullTimeBonus = 900;
	public float fullAccuracy = 450;
	public float captureBonus = 10;
	
	public Texture2D rowBG;
	
	public GUIStyle iconStyle;
	public GUIStyle textStyle;
	public GUIStyle bonusStyle;
	public GUIStyle totalStyle;
	public GUIStyle headerStyle;
	public GUIStyle footerStyle;
	public GUIStyle buttonStyle;
	public GUIStyle plusStyle;
	
	public ResultTableEntry[] entries;
	
	public bool useContinueButton;
	public bool allowNextMission = true;
	
	private Translator lang;
	
	float time;
	int captureScore;
	
	void Start() {
		lang = Languages.GetTranslator("missions");
	}
	
	public override void OnActivate() {
		GameObject[] hudObjects = GameObject.FindGameObjectsWithTag("HUD");

		foreach(GameObject hud in hudObjects) {
			hud.SetActiveRecursively(false);
		}

		MouseManager.paused = true;
		
		MissionStats.Finish();
		GameSettings.Finish();
		
		// This is read before the bonuses are added, so the captures row shows the score without
		// them.
		captureScore = Score.currentLevelScore;
		
		// The casts truncate, so a bonus of 279.9 adds 279.
		Score.Add((int) GetBonus(DataType.time));
		Score.Add((int) GetBonus(DataType.accuracy));
		
		Score.Commit();
	}
	
	public override void OnDeactivate() {
		// Make this thing run before the selection screen to unpause the engine
		MouseManager.paused = false;
	}
	
	private float GetValue(DataType d) {
		float result = 0;
		switch(d) {
		case DataType.accuracy:
			// Converts a 0–1 accuracy to a percentage, e.g. 0.62 becomes 62.
			result = MissionStats.accuracy * 100;
			break;
		case DataType.captures:
			result = MissionStats.captures;
			break;
		case DataType.time:
			result = MissionStats.time;
			break;
		}
		return result;
	}
	
	private float GetBonus(DataType d) {
		float result = GetValue(d);
		switch(d) {
		case DataType.accuracy:
			// With 62 % accuracy and a modifier of 1, this gives 62 × 450 / 100 = 279.
			result *= GameSettings.GetScoreModifier() * fullAccuracy / 100f;
			break;
		case DataType.captures:
			result = captureScore;
			break;
		case DataType.time:
			// Ignores the raw time and scales the full bonus instead, e.g. modifier 1 and
			// timeMultiplier 0.5 give 450.
			result = GameSettings.GetScoreModifier() * fullTimeBonus * MissionStats.timeMultiplier;
			break;
		}
		return result;
	}
	
	void OnGUI() {
		if(running && !completed) {
			
			GUI.depth = -700;
			Master2D.Image("MISSION RESULTS");
			Master2D.Image("RESULT LINE");
			GUI.Label(Master2D.Rectangle("MISSION RESULTS HEADER"), lang.Translate("ResultTitle"), headerStyle);
			GUI.Label(Master2D.Rectangle("MISSION RESULT FOOTER"), lang.TranslateReplace("ResultFooter", MissionStats.favoriteWeapon), footerStyle);
			
			// The total is rebuilt each frame from the truncated row bonuses, so it matches the
			// numbers shown.
			int total = 0;
			for(int i = 0; i < entries.Length; i++) {
				int bonus = 0;
				GUI.DrawTexture(Master2D.RectangleRow("RESULT TABLE", i), rowBG);
				GUI.Label(Master2D.Rectangle("RESULT TABLE", 0, i), entries[i].icon, iconStyle);
				GUI.Label(Master2D.Rectangle("RESULT TABLE", 1, i), lang.TranslateReplace(entries[i].text, GetValue(entries[i].type).ToString("F0")), textStyle);
				// The plus sign is drawn in the same cell as the text, with its own style.
				if(entries[i].hasPlus) GUI.Label(Master2D.Rectangle("RESULT TABLE", 1, i), lang.Translate("+"), plusStyle);
				bonus = (int) GetBonus(entries[i].type);
				total += bonus;
				GUI.Label(Master2D.Rectangle("RESULT TABLE", 2, i), bonus + "", bonusStyle);
			}
			GUI.Label(Master2D.Rectangle("RESULT SUM"), lang.TranslateReplace("ResultTotal", "" + total), totalStyle);
			
			string buttonText = useContinueButton ? lang.Translate("Continue") : lang.Translate("MainMenu");
			// Without a next-mission button, the single button uses the centered rectangle.
			string buttonRect = allowNextMission ? "RESULT MAIN MENU" : "RESULT MAIN MENU CENTERED";
			
			if(ButtonLibrary.SmallButton(buttonRect, new GUIContent(buttonText))) {
				completed = true;
			}
			
			if(allowNextMission && ButtonLibrary.SmallButton("RESULT NEXT MISSION", new GUIContent(lang.Translate("NextMission")))) {
				failed = true;	
			}
		}
	}
}
