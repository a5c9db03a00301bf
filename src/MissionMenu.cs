/*
 * Runs the mission-select screen. Start waits for the "missions" translator, splits three 4x2
 * sprite sheets into eight frames each and starts staggered coroutines that fade in the city and
 * slide in the header and the bot-status panel. DoGUI draws the background, header, bot panel and
 * city map every frame. When running is true, focus is off and inert look-alike buttons replace
 * the live ones. Choosing an unlocked city, Customize or Back starts a WrapUp coroutine, and the
 * shared running flag stops any later one from going past its first check.
 */
using UnityEngine;
using System.Collections;

public class MissionMenu : BatcaveSubscene {
	public static float defaultFadeTime = 0.3f;
	public float timePerFrameBatbot = 0.1f;
	public float timePerFrameGraphs = 0.05f;
	public string pressSound = "buttonpress";
	public string mouseOverSound = "buttonmouseover";
	public Texture2D lockIcon;
	public Texture2D freeIcon;
	public Texture2D batbotScan;
	public Texture2D leftGraphMovie;
	public Texture2D rightGraphMovie;
	public float startHeaderTime = 0.1f;
	public float startInterfaceTime = 0.1f;
	/// <summary>
	/// Holds the sceneName hovered in the previous RenderMap pass, or an empty string when none
	/// was, so the mouse-over sound plays only when the hover moves onto a new unlocked city.
	/// </summary>
	private string lastButton = "";
	public GUIStyle statusTitle;
	public GUIStyle summaryText;
	public GUIStyle smallButton;
	public GUIStyle largeButton;
	public GUIStyle missionStyle;
	public GUIStyle missionInfo;
	public GUIStyle missionHeader;

	private Translator lang;
	private string text;
	/// <summary>
	/// Starts at 0.5 and is raised toward 1 by FadeAwayInterface. RenderMap scales the map by this
	/// value, while DoGUI scales the background by 1-(1-cityScale)*0.5, which is 0.75 at 0.5 and 1
	/// at 1.
	/// </summary>
	private float cityScale = 0.5f;
	public Mission[] missions;
	public Texture2D[] batbot;
	private Texture2D[] leftGraph;
	private Texture2D[] rightGraph;
	
	/// <summary>
	/// Frame indices 0..7 into the split sheet arrays, advanced by the movie coroutines and read by
	/// RenderBatbotScreen.
	/// </summary>
	private int frameBatbot;
	private int frameGraphs;
	
	private ManagedClip moClip;
	private ManagedClip pClip;
	
	/// <summary>
	/// Shared curve for every transition below, each of which feeds it remaining/total time falling
	/// from 1 toward 0.
	/// </summary>
	public static readonly EasingFunction easeOut = new EasingFunction(new Vector2(0.4f,0.9f), new Vector2(0.0f,0.9f));

	#region Fading
	private float cityAlpha;
	protected Color focusBgColor = Color.white;
	protected Color closingGUIColor = Color.white;
	public float codeRedeemBgFadeAlpha = 0.4f;
	#endregion

	#region Moving
	private float interfaceX;
	private float headerX;
	#endregion

	/// <summary>
	/// Set by whichever WrapUp coroutine starts first; it blocks later ones and switches DoGUI to
	/// the unfocused, closing look.
	/// </summary>
	private bool running;

	/// <summary>
	/// Start this instance.
	/// </summary>
	System.Collections.IEnumerator Start () {
		moClip = ManagedAudio.GetClip(mouseOverSound);
		pClip = ManagedAudio.GetClip(pressSound);
		// DoGUI returns while the component is disabled, so nothing calls lang before the
		// translator has finished loading.
		enabled = false;
		lang = Languages.GetTranslator("missions");
		yield return Languages.WaitForTranslator();
		enabled = true;
		text = lang.MultiTranslateReplace(WeaponEditor.mainSummary, new string[] { WeaponEditor.insert[0], WeaponEditor.insert[1], WeaponEditor.insert[2] });
		// A 4x2 split yields eight frames, which matches the j < 8 loops in the movie coroutines.
		batbot = Utils.SplitSpriteSheet(4, 2, batbotScan);
		leftGraph = Utils.SplitSpriteSheet(4, 2, leftGraphMovie);
		rightGraph = Utils.SplitSpriteSheet(4, 2, rightGraphMovie);
		StartCoroutine("StartMovieBatbot");
		StartCoroutine("StartMovieGraphs");
		// Start positions off screen: the interface is shifted right by its own width and the
		// header left by its width, and the Move coroutines ease them back toward 0.
		interfaceX = Master2D.Rectangle("CUSTOMIZE BG").width;
		headerX = -Master2D.Rectangle("MISSION LINE").width;
		StartCoroutine("FadeInCity");
		// The header starts startHeaderTime after the city fade, and the interface starts
		// startInterfaceTime after that.
		yield return new WaitForSeconds(startHeaderTime);
		StartCoroutine("MoveInHeader");
		yield return new WaitForSeconds(startInterfaceTime);
		StartCoroutine("MoveInInterface");
	}

	#region Rendering
	private void RenderMissionHeader () {
		// Offsets the header horizontally by headerX; the reset to identity afterwards keeps later
		// drawing unshifted.
		GUI.matrix = Matrix4x4.TRS(new Vector3(headerX,0,0),Quaternion.identity,Vector3.one);
		Master2D.Image("MISSION LINE");
		GUI.Label(Master2D.Rectangle("MISSION TEXT"),lang.Translate("SelectText"),missionHeader);
		GUI.matrix = Matrix4x4.identity;
	}
	
	private void RenderMap (bool focus) {
		Rect r = Master2D.Rectangle("CITY");
		string name = "";
		// Scales the map around the centre of the CITY rect by cityScale; the matrix is reset at
		// the end of the method.
		GUIUtility.ScaleAroundPivot(Vector3.one * cityScale, new Vector2(r.x, r.y) + new Vector2(r.width, r.height) * 0.5f);
		foreach (Mission mission in missions) {
			bool locked = GameSettings.GetMissionStatus(mission.sceneName) == MissionStatus.locked;
			GUI.color = new Color(1,1,1,cityAlpha);
			// Hover handling only applies with focus and acceptInput; otherwise each city draws
			// plainly, normal or DIS.
			if (focus && Master2D.OnPixelPerfectMouseOver(mission.cityName, 0.01f) && acceptInput) {
				if (!locked) {
					name = mission.sceneName;
					string highlight = mission.cityName + " HL";
					Master2D.Image(highlight);
					// An invisible button over the highlight rect; a press plays the press sound
					// and starts WrapUpAndGo for this mission's scene.
					if(GUI.Button(Master2D.Rectangle(highlight),"",GUIStyle.none)){
						pClip.PlayOnce();
						StartCoroutine(WrapUpAndGo(mission.sceneName));
					}
				} else {
					Master2D.Image(mission.cityName + " DIS");
				}
				// The info panel backdrop is drawn at half the city alpha, and its text at full
				// city alpha.
				GUI.color = new Color(1,1,1,0.5f*cityAlpha);
				Master2D.Image("MISSION INFO");
				GUI.color = new Color(1,1,1,cityAlpha);
				GUI.Label(Master2D.Rectangle("MISSION INFO"), lang.Translate(locked ? "Locked" : mission.missionInfo), missionInfo);
			} else { 
				if (!locked) {
					Master2D.Image(mission.cityName);
				} else {
					Master2D.Image(mission.cityName + " DIS");
				}
			}
			Master2D.Image(mission.pointerName);
			GUI.DrawTexture(Master2D.Rectangle(mission.pointerName + " ICON"), locked ? lockIcon : freeIcon);
			// Every mission, locked or not, gets its pointer, lock or free icon and "MISSION n"
			// label.
			GUI.Label(Master2D.Rectangle(mission.pointerName + " TEXT"), lang.Translate("MISSION") + " " + mission.number, missionStyle);
		}
		// Plays only on a change of hovered city: hovering A on consecutive frames stays silent,
		// but A, then nothing, then A plays twice because lastButton falls back to an empty
		// string.
		if(name != "" && lastButton != name){
			moClip.PlayOnce();
		}
		lastButton = name;
		GUI.matrix = Matrix4x4.identity;
	}
	
	private void RenderBatbotScreen (bool focus) {
		GUI.matrix = Matrix4x4.TRS(new Vector3(interfaceX,0,0),Quaternion.identity,Vector3.one);
		Master2D.Image("CUSTOMIZE BG");
		GUI.DrawTexture(Master2D.Rectangle("BATBOT SCAN"),batbot[frameBatbot]);
		GUI.DrawTexture(Master2D.Rectangle("LEFT GRAPH"),leftGraph[frameGraphs]);
		GUI.DrawTexture(Master2D.Rectangle("RIGHT GRAPH"),rightGraph[frameGraphs]);
		GUI.Label(Master2D.Rectangle("CUSTOMIZE TITLE"),lang.Translate("botStatus"),statusTitle);
		GUI.Label(Master2D.Rectangle("CUSTOMIZE TEXT"),text,summaryText);
		if (focus) {
			if (ButtonLibrary.SmallButton("CUSTOMIZE BUTTON", new GUIContent(lang.Translate("Customize")))) {
				if (focus && acceptInput) {
					// When handling itself the menu loads the _Customize scene directly; otherwise
					// it hands back to the menu system's Customize screen.
					if (handleSelf) StartCoroutine(WrapUpAndLoad("_Customize"));
					else StartCoroutine(WrapUpAndReturn(BatcaveMenuSystem.Screen.Customize));
				}
			}
		} else {
			// When unfocused, the image and label are drawn without a clickable button.
			FakeButton("CUSTOMIZE BUTTON", "Customize");
		}
		Master2D.Image("CUSTOMIZE BUTTON ARROW");
		GUI.matrix = Matrix4x4.identity;
	}
	#endregion

	#region Movies
	private IEnumerator StartMovieBatbot () {
		// Loops for the lifetime of the coroutine; at timePerFrameBatbot 0.1 one eight-frame cycle
		// takes 0.8 s.
		for (int i = 0;;i++) {
			for (int j = 0; j < 8; j++) {
				frameBatbot = j;
				yield return new WaitForSeconds(timePerFrameBatbot);
			}
		}
	}
	
	private IEnumerator StartMovieGraphs () {
		// Both graphs share frameGraphs; at 0.05 per frame one cycle takes 0.4 s.
		for (int i = 0;;i++) {
			for (int j = 0; j < 8; j++) {
				frameGraphs = j;
				yield return new WaitForSeconds(timePerFrameGraphs);
			}
		}
	}
	#endregion

	#region Transition Coroutines
	private IEnumerator FadeInCity () {
		Timer countdown = new Timer(defaultFadeTime);
		while (countdown.remaining > 0) {
			// The ratio falls from 1 toward 0 over defaultFadeTime (0.3 s), so cityAlpha rises
			// from near 0 toward 1.
			cityAlpha = 1.0f - easeOut.Ease(countdown.remaining/defaultFadeTime);
			yield return null;
		}
	}
	
	private IEnumerator MoveInInterface () {
		Timer countdown = new Timer(defaultFadeTime);
		while (countdown.remaining > 0) {
			// Slides from one panel width to the right back toward x = 0.
			interfaceX = easeOut.Ease(countdown.remaining/defaultFadeTime)*Master2D.Rectangle("CUSTOMIZE BG").width;
			yield return null;
		}
	}

	private IEnumerator MoveInHeader () {
		Timer countdown = new Timer(defaultFadeTime);
		while (countdown.remaining > 0) {
			headerX = -easeOut.Ease(countdown.remaining/defaultFadeTime)*Master2D.Rectangle("MISSION LINE").width;
			yield return null;
		}
	}

	/// <summary>
	/// Fades the interface, then sets targetScreen, leaving the actual screen switch to whatever
	/// reads it.
	/// </summary>
	private IEnumerator WrapUpAndReturn (BatcaveMenuSystem.Screen screen) {
		if (running) {
			yield break;
		}
		running = true;
		acceptInput = false;
		yield return StartCoroutine(FadeAwayInterface());
		targetScreen = screen;
	}
	
	/// <summary>
	/// Skips FadeAwayInterface, shuts down the menu system when there is one, fades the screen out,
	/// then routes through _LoadingScreen with the chosen scene stored in LoadingScreen.scene.
	/// </summary>
	private IEnumerator WrapUpAndGo (string name) {
		if (running) {
			yield break;
		}
		running = true;
		acceptInput = false;
		if (menuSystem != null) {
			yield return StartCoroutine(menuSystem.Shutdown());
		}
		Fader.Clear();
		yield return Fader.FadeOut(defaultFadeTime);
		LoadingScreen.scene = name;
		Utils.LoadScene("_LoadingScreen");
	}

	/// <summary>
	/// Runs the interface fade first, then the shutdown and screen fade, then loads the named scene
	/// directly.
	/// </summary>
	private IEnumerator WrapUpAndLoad (string name) {
		if (running) yield break;
		running = true;
		acceptInput = false;
		yield return StartCoroutine(FadeAwayInterface());
		if (menuSystem != null) {
			yield return StartCoroutine(menuSystem.Shutdown());
		}
		Fader.Clear();
		yield return Fader.FadeOut(defaultFadeTime);
		Utils.LoadScene(name);
	}

	/// <summary>
	/// Draws a button's image and translated label with no input handling; an empty or null
	/// translation draws no label.
	/// </summary>
	private void FakeButton (string identifier, string textID) {
		Master2D.Image(identifier);
		textID = lang.Translate(textID);
		if (textID != null && textID.Length > 0) {
			GUI.Label(Master2D.Rectangle(identifier), textID, ButtonLibrary.Instance.textStyle);
		}
	}
	
	private IEnumerator FadeAwayInterface () {
		Timer countdown = new Timer(defaultFadeTime);
		while (countdown.remaining > 0) {
			// As the ratio falls, the map zooms from 0.5 toward 1 while closingGUIColor's alpha
			// falls toward 0, fading everything DoGUI draws while running.
			cityScale = Mathf.Lerp(0.5f,1.0f,1.0f - easeOut.Ease(countdown.remaining/defaultFadeTime));
			closingGUIColor.a = easeOut.Ease(countdown.remaining/defaultFadeTime);	
			yield return null;
		}
	}
	#endregion
	
	private void BackAction () {
		// Standalone mode loads the obstacle-trainer scene; otherwise it returns to the menu
		// system's Start screen.
		if (handleSelf) {
			StartCoroutine(WrapUpAndLoad("_BatcaveTrainerObstacles"));
		} else {
			StartCoroutine(WrapUpAndReturn(BatcaveMenuSystem.Screen.Start));
		}
	}
	
	public override void DoUpdate () {
		// The "Close" input acts as the Back button, under the same acceptInput gate.
		if (Input.GetButtonDown("Close") && acceptInput) {
			BackAction();
		}
	}

	#region OnGUI
	public override void DoGUI () {
		if (!enabled) return;
		if (handleSelf) Master2D.Image("BAT MONITOR");
		Rect backgroundRect = Master2D.Rectangle("CITY BACKGROUND");
		// Pivots on the centre of CITY BACKGROUND; with cityScale 0.5 the background is drawn at
		// 0.75, and at 1 it is drawn at 1.
		GUIUtility.ScaleAroundPivot(Vector3.one * (1.0f - (1.0f-cityScale)*0.5f), new Vector2(backgroundRect.x, backgroundRect.y) + new Vector2(backgroundRect.width, backgroundRect.height) * 0.5f);
		if (running) {
			GUI.color = closingGUIColor;
		} else {
			GUI.color = new Color(1,1,1,cityAlpha);
		}
		Master2D.Image("CITY BACKGROUND");
		GUI.color = Color.white;
		GUI.matrix = Matrix4x4.identity;
		
		bool focus = !running;

		if (running) {
			GUI.color = closingGUIColor;
		} else {
			GUI.color = focusBgColor;
		}
		RenderMissionHeader();
		RenderBatbotScreen(focus);
		RenderMap(focus);
		if (focus) {
			if (ButtonLibrary.SmallButton("BACK BUTTON", new GUIContent(lang.Translate("Back"))) && acceptInput) {
				BackAction();
			}
			Master2D.Image("BACK BUTTON ARROW");
			if (ButtonLibrary.SmallButton("DIFFICULTY BUTTON", new GUIContent("")) && acceptInput) {
				// The label drawn next re-reads GameSettings.Difficulty, so the new value shows on
				// the next GUI pass.
				GameSettings.CycleDifficulty(1);
			}
			DifficultyButtonLabel();
		} else {
			GUI.color = new Color(0,0,0,0);
			FakeButton ("BACK BUTTON", "Back");
			Master2D.Image("BACK BUTTON ARROW");
			FakeButton ("DIFFICULTY BUTTON", null);
			DifficultyButtonLabel();
		}
		// While running, the closing color is left in place.
		if (!running) GUI.color = Color.white;
	}
	
	private void DifficultyButtonLabel() {
		GUIStyle style = ButtonLibrary.Instance.textStyle;
		TextAnchor anchor = style.alignment;
		// Temporarily changes the alignment on the shared ButtonLibrary text style and restores
		// the saved value at the end, so other users of the style are unaffected.
		style.alignment = TextAnchor.MiddleRight;
		GUI.Label(Master2D.Rectangle("DIFFICULTY BUTTON LABEL"),lang.Translate("Difficulty"),style);
		style.alignment = TextAnchor.MiddleLeft;
		GUI.Label(Master2D.Rectangle("DIFFICULTY BUTTON VALUE"),lang.Translate(GameSettings.Difficulty.ToString()),style);
		style.alignment = anchor;
	}
	#endregion
}
