/*
 * Plays a blocking cut scene when the goal activates. The coroutine locks player input, combat and
 * targeting, waits for the translated text, and cross-fades the camera to the cut-scene script. It
 * then scales in a panel, types the text out character by character and triggers the roar. A click
 * or key press sets completed, which releases the player, fades the panels and returns the camera.
 * The playing and scalingComplete flags shared with OnGUI decide what is drawn at each stage.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class GoalCutScene : MissionGoal {
	public GroddBattle battle;
	public CameraBase cutSceneCameraScript;
	private CameraControl ctrl;
	private bool playing, scalingComplete;
	public GUIStyle style;
	private Translator translator;
	private Vector2 scaleCenter;
	private Vector2 scale;	
	private string mainText, realText;
	private float alpha;
	public float timePerCharacter = 0.1f;
	public string textID = "GroddText_Mission2";

	public override void OnActivate() {
		ctrl = Camera.main.GetComponent<CameraControl>();
		alpha = 1;
		StartCoroutine("CutScene");
	}

	private IEnumerator CutScene() {
		// block the player from adjusting the camera
		GameObject player = GameObject.FindWithTag("Player");
		
		player.SendMessage("SetInputState", false, SendMessageOptions.DontRequireReceiver);
		translator = Languages.GetTranslator("missions");
		// The translator must be ready before Translate is called, so this wait comes first.
		yield return Languages.WaitForTranslator();
		mainText = translator.Translate(textID);
		
		// The second InvertMainLock call after the scene pairs with this one and restores the
		// mouse lock.
		MouseManager.InvertMainLock();
		TargetingSystem targeting = player.GetComponent<TargetingSystem>();
		targeting.enabled = false;
		PlayerCombat combat = player.GetComponent<PlayerCombat>();
		combat.enabled = false;
		
		CameraScript previousScript = ctrl.currentScript;
		// Hard switching to null first means the cross-fade starts from no camera script.
		ctrl.HardSwitchTo(null);
		yield return ctrl.CrossFadeTo(cutSceneCameraScript, 3);

		playing = true;
		// OnGUI starts drawing only once playing is true, so the panel appears after the camera
		// fade.
		yield return StartCoroutine("ScaleIn");
		
		// This is started but not awaited, so the player can finish the scene before all the text
		// is shown.
		StartCoroutine("MakeTextAppear");
		
		// Start Grodd Roaring
		battle.GroddRoar();
		
		// Done?
		scalingComplete = true;
		while(!completed) yield return null;		
		
		// give player control
		player.SendMessage("SetInputState", true, SendMessageOptions.DontRequireReceiver);
		// This is not awaited, so the 0.5 s alpha fade runs during the 1 s camera fade and ends
		// before playing turns false.
		StartCoroutine("FadeOut");
			
		// Unlock Mouse
		MouseManager.InvertMainLock();
		
		// Fade camera back in
		yield return ctrl.CrossFadeTo(previousScript, 1);
		
		playing = false;
		targeting.enabled = true;
		combat.enabled = true;
	}
	
	private IEnumerator ScaleIn() {
		Timer t = new Timer(1);
		float between = 0.1f;
		
		// Scale in the grey panel
		t.Reset();
		scale = new Vector2(1, 0);
		while(!t.expired) {
			// Mathf.Lerp clamps its third argument, so the panel holds at 0.1 height until
			// progress passes 0.1. For example, progress 0.55 gives 0.45 / 0.9 = 0.5, so scale.y
			// is 0.55.
			scale.y = Mathf.Lerp(between, 1, (t.progress - between) / (1 - between));
			yield return 0;
		}	
	}
	
	private IEnumerator FadeOut() {
		Timer t = new Timer(0.5f);
		
		// Fade out the picture panels
		t.Reset();
		while(!t.expired) {
			alpha = 1 - t.progress;
			yield return 0;
		}
	}
	
	private IEnumerator MakeTextAppear() {
		// Write the text
		StringBuilder sb = new StringBuilder("", mainText.Length);
		for(int i = 0; i < mainText.Length; i++) {
			// Each character waits timePerCharacter first, so 20 characters at 0.1 s take 2 s.
			yield return new WaitForSeconds(timePerCharacter);
			sb.Append(mainText[i]);
			realText = sb.ToString();
		}
	}
	
	private void OnGUI() {
		if(!playing) return;
		Color tranColor = new Color();
		tranColor.r = 1f;
		tranColor.g = 1f;
		tranColor.b = 1f;
		tranColor.a = alpha;
		GUI.color = tranColor;
		GUIUtility.ScaleAroundPivot(scale, scaleCenter);

		Master2D.Image("GRODD_CONVERSATION_AREA");

		// Resetting the matrix keeps the scale from the panel off the portrait and text drawn
		// below.
		GUI.matrix = Matrix4x4.identity;
		
		if(scalingComplete) {
			Master2D.Image("GRODD_TEXT_PORTRAIT");

			GUI.Label(Master2D.Rectangle("GRODD_TEXT_AREA"), realText, style);
			
			Rect area = new Rect(0, 0, Screen.width, Screen.height);
			// An unstyled, invisible button over the whole screen catches a click anywhere.
			if(GUI.Button(area, "", GUIStyle.none) || Input.anyKeyDown) {
				completed = true;
			}
		}
	}
}
