/*
 * Runs a robot customization screen with two modes: appearance, edited through two MaterialEditors
 * and preset buttons, and weapons, edited through a WeaponEditor. SetMode switches which editors
 * are enabled, zooms the camera and plays the target's "open" animation forward or backward, with
 * ChestAudio timing sound cues to it. The camera zoom works through the CameraScript interface:
 * ZoomImpl eases the lerp field, and GetPositionAndLookVector moves the camera between its
 * starting position and cameraTarget. Leaving the screen runs WrapUp, which builds every
 * MaterialEditor's final map, refills the static materialMap, commits weapons, saves settings and
 * derives two text parameters. When runAsInit is set, Start only rebuilds materialMap and then
 * destroys its own root object, and SetupSelfHandling and DoGUI return early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CustomizeMenu : BatcaveSubscene, CameraScript
{ 
    public Cubemap useCube;
	/// <summary>
	/// Each preset is drawn as a button at its buttonRectName rectangle; clicking one sends its
	/// main values to materialA and its highlight values to materialB.
	/// </summary>
	public List<MaterialPreset> presets;
	public GUIStyle textStyle;
	public GUIStyle headerStyle;
	public GUIStyle captialStyle;
	public GUIStyle buttonStyle;
	public GUIStyle tabStyle;
	public MaterialEditor materialA;
	public MaterialEditor materialB;
	public WeaponEditor weaponEditor;
	public MenuControls menu;
	private Translator lang;
	public Texture2D normalOverlay;
	public Texture2D hilightOverlay;
	public MenuType currentMenu;
	
	// Sound effects used.
	public AudioClip buttonClick;
	public AudioClip tabClick;
	public AudioClip openChest;
	public AudioClip cloink;
	public AudioClip cachink;
	private ManagedClip openChestAudio;
	private ManagedClip buttonClickAudio;
	private ManagedClip tabClickAudio;
	private ManagedClip cloinkAudio;
	private ManagedClip cachinkAudio;
	
	// Which bg image to use.
	public Texture2D appearanceBG;
	public Texture2D weaponsBG;
	public Transform cameraTarget;
	
	// For help text.
	string currentHelp = "appearanceHelp";
	/// <summary>
	/// Yaw in degrees that ResetOrientation turns the target toward.
	/// </summary>
	public float targetOrientation = 227.4323f;
	
	private bool _isActive;
	public bool isActive { get { return _isActive; } set { _isActive = value; } }
	
    public string debugName { get { return name + ": " + GetType(); } }
    
    // Save parameters.
    public static string appearanceTextParam1 = "";
    public static string appearanceTextParam2 = "printClean";
    
    // Settings to save.
    public static List<MaterialMap> materialMap = new List<MaterialMap>();

    public static bool runAsInit = false;
	
	BatcaveMenuSystem batcave;
	
	Vector3 initialPos;
	Vector3 endPos;
	/// <summary>
	/// 0 puts the camera at initialPos and 1 puts it at cameraTarget; only ZoomImpl changes it.
	/// </summary>
	float lerp = 0;
	/// <summary>
	/// The camera script that was active before zooming in; zooming out and going back return to
	/// it.
	/// </summary>
	CameraScript bck;
	/// <summary>
	/// Set on the first WrapUpAndGo and not cleared here, so later back presses do not start a
	/// second scene load.
	/// </summary>
	bool gorunning;
	
	/// <summary>
	/// When not self-handling, the target is looked up by tag and the screen opens in weapons mode;
	/// otherwise it opens in appearance mode.
	/// </summary>
	protected override void SetupSelfHandling()
	{
		if(runAsInit)
			return;
		
		base.SetupSelfHandling();
		if(!handleSelf)
		{
			menu.target = GameObject.FindWithTag("BatcaveBatbotCustom");
		}
		SetMode(handleSelf ? MenuType.appearanceMenu : MenuType.weaponsMenu);
	}
	
	/// <summary>
	/// Falls back to the camera on the object tagged "AlternativeCamera" when there is no main
	/// camera.
	/// </summary>
	Camera GetCam()
	{
		Camera camera = Camera.main;
		if(camera == null)
			camera = GameObject.FindWithTag("AlternativeCamera").camera;
		
		return camera;
	}
	
	IEnumerator Start () 
	{
		if(runAsInit)
		{
			currentMenu = MenuType.none;
			batcave = (BatcaveMenuSystem) FindObjectOfType(typeof(BatcaveMenuSystem));
			Fader.Maxxed();
		}
		
		// Captured before any zoom so that lerp 0 reproduces the starting camera position.
		initialPos = GetCam().transform.position;
		endPos = cameraTarget.position;
		
		// Load up audio
		openChestAudio = ManagedClip.CreateClip(openChest, 1.0f, 1.0f);
		buttonClickAudio = ManagedClip.CreateClip(buttonClick, 1.0f, 1.0f);
		tabClickAudio = ManagedClip.CreateClip(tabClick, 1.0f, 1.0f);
		cloinkAudio = ManagedClip.CreateClip(cloink, 1.0f, 1.0f);
		cachinkAudio = ManagedClip.CreateClip(cachink, 1.0f, 1.0f);
		
		lang = Languages.GetTranslator("customization");
		materialA.InitializeFromMaps(materialMap);
		materialB.InitializeFromMaps(materialMap);
		weaponEditor.InitializeFromSettings(WeaponEditor.currentWeapons.ToArray());
			
		if(runAsInit)
		{
			runAsInit = false;
			
			// Cleared only after both editors were initialized from it, so the saved entries are
			// replaced by freshly built ones.
			materialMap.Clear();
			
			// wait for all to update, then gather again
			CoroutineSet runner = new CoroutineSet();
			foreach(MaterialEditor editor in FindObjectsOfType(typeof(MaterialEditor)))
			{
				runner.Run(editor.BuildFinalMaterialMap());
			}
			
			// All editors build concurrently; GetMap is read only after every build has finished.
			yield return runner.WaitForCompletion();
			
			foreach(MaterialEditor editor in FindObjectsOfType(typeof(MaterialEditor)))
			{
				materialMap.Add(editor.GetMap());
			}
			
			Fader.FadeIn(0.3f);

			if(batcave != null)
				batcave.EnableAfter(0.3f);
			
			// Removes the whole hierarchy this object belongs to; the fade and the re-enabling of
			// the batcave menu were already scheduled for 0.3 seconds.
			Destroy(transform.root.gameObject);
		}
	}
	
	void ApplyPreset(MaterialPreset preset)
	{
		materialA.ApplyPresetData(preset.mainColorHue, preset.mainColorLightness, preset.materialSelect, preset.effectMainSelect);
		// The highlight editor receives -1 in place of the preset's material selection.
		materialB.ApplyPresetData(preset.highlightHue, preset.highlightLightness, -1, preset.effectHighlightSelect);
	}
	
	void RenderAppearanceGUI()
	{
		Master2D.Image("PRESET BUTTONS");
		
		// Labels
		GUI.Label(Master2D.Rectangle("PRESET TITLE"), lang.Translate("Presets"), headerStyle);
		GUI.Label(Master2D.Rectangle("COLORS 1 TITLE"), lang.Translate("MAIN COLOR"), textStyle);
		Master2D.Image("COLORS 1 SEPARATOR");
		GUI.Label(Master2D.Rectangle("COLORS 2 TITLE"), lang.Translate("HIGHLIGHT COLOR"), textStyle);
		Master2D.Image("COLORS 2 SEPARATOR");		
		GUI.Label(Master2D.Rectangle("TEXTURES 1 TITLE"), lang.Translate("MATERIAL"), textStyle);
		Master2D.Image("TEXTURES 1 SEPARATOR");
		GUI.Label(Master2D.Rectangle("SHININESS 1 TITLE"), lang.Translate("EFFECT"), textStyle);		
		Master2D.Image("SHININESS 1 SEPARATOR");
		GUI.Label(Master2D.Rectangle("SHININESS 2 TITLE"), lang.Translate("EFFECT"), textStyle);	
		Master2D.Image("SHININESS 2 SEPARATOR");
		
		// While editors are building, presets are drawn at 25% alpha as plain boxes, so no preset
		// can be applied mid-build.
		if(MaterialEditor.running)
		{
			GUI.Box(Master2D.Rectangle("PROGRESS MESSAGE"), lang.Translate("IN PROGRESS"), textStyle);
		}

		// Buttons
		foreach(MaterialPreset preset in presets)
		{
			if(MaterialEditor.running)
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
				GUI.Box(Master2D.Rectangle(preset.buttonRectName), preset.icon);
			}
			else
			{
				Rect rect = Master2D.Rectangle(preset.buttonRectName);
				
                if(preset.icon != null)
				    GUI.DrawTexture(rect, preset.icon);
				GUI.DrawTexture(rect, normalOverlay);
				
				// The button is skipped on repaint, so it is never drawn and only catches clicks;
				// the icon and overlay provide the visuals.
				if(Event.current.type != EventType.Repaint)
				{
					if(GUI.Button(rect, ""))
					{
						ApplyPreset(preset);
						buttonClickAudio.PlayOnce();
					}
				}
			}
		}
	}

	IEnumerator FadeOut(float time)
	{
		yield return Fader.FadeOut(time);
	}
	
	IEnumerator WrapUp(bool fade)
	{
		materialMap.Clear();

		CoroutineSet runner = new CoroutineSet();
		// The fade runs in the same set as the material builds, so the two overlap instead of
		// running one after the other.
		if(fade) runner.Run(FadeOut(MissionMenu.defaultFadeTime));
		
		// Save materials
		foreach(MaterialEditor editor in FindObjectsOfType(typeof(MaterialEditor)))
		{
			runner.Run(editor.BuildFinalMaterialMap());
		}
		
		yield return runner.WaitForCompletion();
		
		foreach(MaterialEditor editor in FindObjectsOfType(typeof(MaterialEditor)))
		{
			materialMap.Add(editor.GetMap());
		}

		// Weapons are committed and settings saved only after materialMap has been refilled.
		weaponEditor.Commit();
		GameSettings.Save();
		
		// Lightness 0.3 gives "colorDark" and 0.7 gives "colorLight" through the second line;
		// anything from 0.4 to 0.6 leaves it empty.
		appearanceTextParam1 = materialA.lightness < 0.4f ? "colorDark" : "";
		appearanceTextParam1 = materialA.lightness > 0.6f ? "colorLight" : appearanceTextParam1;

		// A selected material of 2 overrides the pattern; a pattern outside 0 to 2 keeps the
		// previous value.
		if(materialA.selectedMaterial == 2)
			appearanceTextParam2 = "printShiny";
		else if(materialA.selectedPattern == 0)
			appearanceTextParam2 = "printClean";
		else if(materialA.selectedPattern == 1)
			appearanceTextParam2 = "printRust";
		else if(materialA.selectedPattern == 2)
			appearanceTextParam2 = "printCamo";		
	}
	
	IEnumerator WrapUpAndMenu()
	{
		CameraControl cam = GetCam().GetComponent<CameraControl>();
		// The camera starts fading back to the earlier script before saving begins, and the screen
		// switches only after WrapUp finishes.
		cam.CrossFadeTo(bck, 0.5f);
		yield return StartCoroutine(WrapUp(false));
		targetScreen = lastScreen;
	}
	
	IEnumerator WrapUpFadeOutAndGo(string name)
	{
		yield return StartCoroutine(WrapUp(true));
		Utils.LoadScene(name);
	}
	
	public void Zoom(bool on)
	{
		// This stops every coroutine on this object, including chest audio, standing and
		// orientation, so callers start those only after calling Zoom.
		StopAllCoroutines();
		if(on)
		{
			CameraControl cam = GetCam().GetComponent<CameraControl>();
			// Skips storing itself so that zooming in twice does not lose the earlier script.
			if(cam.currentScript != this)
				bck = cam.currentScript;
			
			cam.CrossFadeTo(this, 0.1f);
			StartCoroutine(ZoomImpl(1));
		}
		else
		{
			StartCoroutine(ZoomImpl(0));
		}
	}
	
	IEnumerator ZoomImpl(float to)
	{
		// Eases rather than moving at a fixed speed: each frame covers a deltaTime fraction of the
		// remaining gap. At 60 fps, lerp goes from 0 to about 0.017, then 0.033, slowing as it
		// nears the target, and stops within 0.001.
		while(Mathf.Abs(to - lerp) > 0.001f)
		{
			lerp = Mathf.Lerp(lerp, to, Time.deltaTime);
			yield return null;
		}	
		
		// Only zooming out hands the camera back, with a hard switch to bck once the motion is
		// done.
		if(to < 0.5f)
		{
			// Move back
			CameraControl cam = GetCam().GetComponent<CameraControl>();
			cam.HardSwitchTo(bck);
		}
	}

	public void GetPositionAndLookVector( ref Vector3 pos, ref Vector3 fwd )
	{
		// Only the position is set; fwd is left as passed in.
		pos = Vector3.Lerp(initialPos, endPos, lerp);
	}
	
	IEnumerator ResetOrientation()
	{
		Quaternion q = menu.target.transform.rotation;
		// Loops until the rotation is within 1 degree of targetOrientation.
		while(Quaternion.Angle(q, Quaternion.Euler(0, targetOrientation, 0)) > 1.0f)
		{
			q = Quaternion.Lerp(q, Quaternion.Euler(0, targetOrientation, 0), Time.deltaTime);
			menu.target.transform.rotation = q;
			yield return null;
		}		
	}
	
	void RenderWeaponsGUI()
	{

	}
	
	void SetMode(MenuType m)
	{
		currentMenu = m;
		switch(currentMenu)
		{
		case MenuType.appearanceMenu:
			materialA.enabled = true;
			materialB.enabled = true;
			menu.enabled = true;
			weaponEditor.enabled = false;
			currentHelp = "appearanceHelp";
			
			// Called first because it stops all coroutines; those started below survive.
			Zoom(false);
			
			// Reverses only if "open" is still playing; the time is clamped to 0 to 1 so that
			// backward playback starts from a valid point.
			if(menu.target.animation.IsPlaying("open"))
			{	
				StopCoroutine("ChestAudio");
				StartCoroutine("ChestAudio", true);
				
				menu.target.animation["open"].normalizedTime = Mathf.Clamp01(menu.target.animation["open"].normalizedTime);
				menu.target.animation["open"].speed = -Mathf.Abs(menu.target.animation["open"].speed);
				menu.target.animation.CrossFade("open", 0.3f);
				// Crossfades to "stand" once backward playback reaches the start.
				StartCoroutine("QueueStand");
			}
			StopCoroutine("ResetOrientation");
			
			break;
		case MenuType.weaponsMenu:
			materialA.enabled = false;
			materialB.enabled = false;
			menu.enabled = false;
			weaponEditor.enabled = true;
			currentHelp = "weaponsHelp";
			
			Zoom(true);
			
			StopCoroutine("ChestAudio");
			StartCoroutine("ChestAudio", false);

			// Close the Batbot
			menu.target.animation["open"].speed = Mathf.Abs(menu.target.animation["open"].speed);
			menu.target.animation.CrossFade("open", 0.3f);
			StartCoroutine("ResetOrientation");
			break;
		}
	}
	
	IEnumerator WaitForAnimTime(AnimationState state, float time)
	{
		// Waits until normalizedTime passes the given time in the direction of playback, and also
		// ends if the speed changes sign.
		if(state.speed > 0)
			while(state.normalizedTime < time && state.speed > 0) yield return null;
		else
			while(state.normalizedTime > time && state.speed < 0) yield return null;
	}
	
	IEnumerator ChestAudio(bool reverse)
	{
		// Forward cues fire at 0.08, 0.32 and 0.8; backward cues fire at 1.0, 0.84 and 0.16. The
		// coroutine is started by name so that SetMode can cancel it with StopCoroutine.
		if(!reverse)
		{
			yield return StartCoroutine(WaitForAnimTime(menu.target.animation["open"], 0.08f));
			cloinkAudio.PlayOnce();
			yield return StartCoroutine(WaitForAnimTime(menu.target.animation["open"], 0.32f));
			openChestAudio.PlayOnce();
			yield return StartCoroutine(WaitForAnimTime(menu.target.animation["open"], 0.8f));
			cachinkAudio.PlayOnce();
		}
		else
		{
			yield return StartCoroutine(WaitForAnimTime(menu.target.animation["open"], 1.0f));
			cachinkAudio.PlayOnce();
			yield return StartCoroutine(WaitForAnimTime(menu.target.animation["open"], 0.84f));
			openChestAudio.PlayOnce();
			yield return StartCoroutine(WaitForAnimTime(menu.target.animation["open"], 0.16f));
			cloinkAudio.PlayOnce();
		}
	}
	
	IEnumerator QueueStand()
	{
		// Ends when the animation stops or its time reaches 0 or less.
		while(menu.target.animation.IsPlaying("open"))
		{
			if(menu.target.animation["open"].normalizedTime <= 0)
				break;
			yield return null;
		}
		menu.target.animation.CrossFade("stand", 0.3f);
	}

	IEnumerator WrapUpAndGo()
	{
		if(gorunning)
			yield break;
		
		gorunning = true;
		Fader.Clear();
		// The screen fades out here and then again inside WrapUp(true) before "_LoadingScreen"
		// loads.
		yield return Fader.FadeOut(MissionMenu.defaultFadeTime);
		StartCoroutine(WrapUpFadeOutAndGo("_LoadingScreen"));
	}
	
	void HandleBack()
	{
		// Self-handling screens leave the scene; otherwise control returns to the previous screen.
		if(handleSelf)
			StartCoroutine("WrapUpAndGo");
		else
			StartCoroutine("WrapUpAndMenu");
	}
	
	public override void DoUpdate()
	{
		// Only accepted while acceptInput is true.
		if(Input.GetButtonDown("Close") && acceptInput)
		{
			HandleBack();
		}
	}
	
    public override void DoGUI()
    {
		GUI.depth = 100;
		if(runAsInit)
		{
			return;
		}
		
		// Always render.
        GUI.Label(Master2D.Rectangle("HELP TEXT"), lang.Translate(currentHelp), captialStyle);
		
		if(handleSelf)
		{
			// Labelled "Next" in this mode, and unlike the "Back" branch it does not check
			// acceptInput.
			if(ButtonLibrary.SmallButton("BACK BUTTON", new GUIContent(lang.Translate("Next"))))
			{
				HandleBack();
			}
		}
		else
		{
			if(ButtonLibrary.SmallButton("BACK BUTTON", new GUIContent(lang.Translate("Back"))) && acceptInput)
			{	
				HandleBack();
			}
		
			Master2D.Image("BACK BUTTON ICON");
		}
		
		switch(currentMenu)
		{
			case MenuType.appearanceMenu:
				GUI.DrawTexture(Master2D.Rectangle("MATERIALS BG"), appearanceBG);
				
				// The inactive tab is a gray button that switches modes; the active tab is a plain
				// label.
				GUI.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				if(GUI.Button(Master2D.Rectangle("WEAPONS TAB HIGH"), lang.Translate("Weapons"), tabStyle))
				{
					tabClickAudio.PlayOnce();
					SetMode(MenuType.weaponsMenu);
				}
				GUI.color = Color.white;

				GUI.Label(Master2D.Rectangle("APPEARANCE TAB LOW"), lang.Translate("Appearance"), tabStyle);
				
				RenderAppearanceGUI();
				break;
			case MenuType.weaponsMenu:
				GUI.DrawTexture(Master2D.Rectangle("MATERIALS BG"), weaponsBG);

				GUI.Label(Master2D.Rectangle("WEAPONS TAB LOW"), lang.Translate("Weapons"), tabStyle);
				
				GUI.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				if(GUI.Button(Master2D.Rectangle("APPEARANCE TAB HIGH"), lang.Translate("Appearance"), tabStyle))
				{
					tabClickAudio.PlayOnce();
					SetMode(MenuType.appearanceMenu);
				}
				GUI.color = Color.white;
				
				RenderWeaponsGUI();
				break;

		}
    }
}
