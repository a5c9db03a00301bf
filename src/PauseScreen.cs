/*
 * Pause menu drawn with immediate-mode GUI. Setting paused acts only on a real change: it sets the
 * mouse manager's pause flag, hides or reactivates every object tagged HUD, and swaps the camera's
 * color-correction ramp. The show flag decides whether the menu is drawn and is kept apart from
 * paused, so Help can hide the menu while the controls help runs, until any key brings it back.
 */
using UnityEngine;
using System.Collections;

public class PauseScreen : MonoBehaviour 
{
	public ColorCorrectionEffect colorCorrectionEffect;
	public Texture pauseRamp;
	/// <summary>
	/// Ramp read from the effect in Start and put back when unpausing.
	/// </summary>
	private Texture normalRamp;
	
	public GUIStyle textStyle;
	protected Translator translator;
	private ControlsHelp ctrl;
	private GameObject[] HUD;
	private bool _paused = false;
	public bool paused {
		set {
			if(_paused != value) {
				_paused = value;
				SetPause(value);
			}
		}
		get {
			return _paused;
		}
	}
	private bool show = false;
	private Vector2 mousePos;
	
	// Use this for initialization
	void Start () 
	{
		// Tagged objects are found once here, so objects tagged HUD later are not hidden by
		// pausing.
		HUD = GameObject.FindGameObjectsWithTag("HUD");
		ctrl = GetComponentInChildren<ControlsHelp>();
		ctrl.enabled = false;
		translator = Languages.GetTranslator("pausemenu");
		
		if(colorCorrectionEffect == null) {
			colorCorrectionEffect = Camera.main.GetComponent<ColorCorrectionEffect>();
		}
		
		if(colorCorrectionEffect != null) {
			normalRamp = colorCorrectionEffect.textureRamp;
		}
	}
	
	void SetPause(bool to) 
	{
		if(to) {
			MouseManager.paused = true;
			show = true;
			foreach(GameObject hud in HUD) {
				hud.SetActiveRecursively(false);
			}
			
			// A camera without the effect, which Start allows, keeps its look.
			if(colorCorrectionEffect != null) {
				colorCorrectionEffect.textureRamp = pauseRamp;
			}
		} else {
			MouseManager.paused = false;
			show = false;
			foreach(GameObject hud in HUD) {
				hud.SetActiveRecursively(true);
			}
			if(colorCorrectionEffect != null) {
				colorCorrectionEffect.textureRamp = normalRamp;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetButtonDown("Pause")) {
			// Pause opens the menu when unpaused but closes it only while the menu shows, so it is
			// ignored during the controls help.
			if(show || !paused) {
				paused = !paused;
			}
		}
		
		if(Input.GetButtonDown("Fullscreen")) {
			if(Screen.fullScreen) {
				Screen.SetResolution(688, 375, false);
			} else {
				Screen.SetResolution(1920, 1200, true);
			}
		}
	}
	
	IEnumerator WaitForControls()
	{
		// Waits one frame so the press that chose Help is not read as the key that dismisses the
		// controls.
		yield return null;
		ctrl.enabled = true;
		while(true) {
			if(Input.anyKeyDown) {
				show = true;
				ctrl.enabled = false;
				yield break;
			}
			yield return null;
		}
	}
	
	void OnGUI() 
	{
		// Lower depth draws on top, so the menu covers GUI with a greater depth.
		GUI.depth = -50;
		if(show) {
			string audio = translator.Translate(GameSettings.audioMode.ToString());
			
			bool btn = false;
			
			Master2D.Image("PAUSE_SCREEN");
			Master2D.TextWithDropShadow("PAUSE_TITLE", translator.Translate("Paused"), textStyle, Color.black, new Vector2(1f,1f));
			{
				// resume button
				btn = ButtonLibrary.SmallButton("PAUSE_RESUME", new GUIContent(translator.Translate("Resume")));
				
				if(btn) {
					paused = false;
				}
				
				// display controls button
				btn = ButtonLibrary.SmallButton("PAUSE_HELP", new GUIContent(translator.Translate("Help")));
				
				if(btn) {
					show = false;
					StartCoroutine("WaitForControls");
				}
				
				// audio toggle button
				btn = ButtonLibrary.SmallButton("PAUSE_AUDIO", new GUIContent(translator.TranslateReplace("Audio", new string[] { audio })));
				
				if(btn) {
					GameSettings.ToggleAudio();
				}
				
				// return to main menu button
				btn = ButtonLibrary.SmallButton("PAUSE_MAINMENU", new GUIContent(translator.Translate("MainMenu")));
				
				if(btn) {
					StartCoroutine("BackToMain");
				}
			}
		}
	}
	
	IEnumerator BackToMain()
	{
		yield return Score.CommitNull();
		// Runs only after the score commit finishes, and unpauses through the setter before the
		// main menu scene loads.
		paused = false;
		Utils.LoadScene("_MainMenu_Batcave");
	}
}
