/*
 * Training menu screen: Close or Back sets targetScreen to lastScreen, and Play shuts the menu
 * system down, fades the screen out and loads loadScene.
 */
using UnityEngine;
using System.Collections;

public class BatcaveTrainingArea : BatcaveSubscene {
	public string loadScene;
	protected Translator lang;
	
	public float fadeOutTime = 0.3f;
	
	public override void DoUpdate () {
		if (Input.GetButtonDown("Close"))
			targetScreen = lastScreen;
	}
	
	public override void DoGUI() {
		if (!acceptInput)
			return;
		if (ButtonLibrary.SmallButton("TRAINING BACK BUTTON", new GUIContent(lang.Translate("Back")))) {
			targetScreen = lastScreen;
		}
		Master2D.Image("TRAINING BACK BUTTON ARROW");
		if (ButtonLibrary.SmallButton("TRAINING PLAY BUTTON", new GUIContent(lang.Translate("PlayTraining")))) {
			StartCoroutine(WrapUpAndLoad(loadScene));
		}
	}
	/// <summary>
	/// The menu shutdown finishes before the fade starts, and the scene loads only after the
	/// fade-out completes.
	/// </summary>
	IEnumerator WrapUpAndLoad(string name) {
		if (menuSystem != null)
			yield return StartCoroutine(menuSystem.Shutdown());
		Fader.Clear();
		yield return Fader.FadeOut(fadeOutTime);
		Utils.LoadScene(name);
	}
	
	void Start() {
		lang = Languages.GetTranslator("customization");
	}
}
