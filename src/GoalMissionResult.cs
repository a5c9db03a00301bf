using UnityEngine;
using System.Collections;

//@addcomponent
public class GoalMissionResult : MissionGoal {

	public GUIStyle style;
	public string text;
	public string rect;
	public bool executeOnButton;
	
	public float fadeInTime = 1.0f;
	public float upTime = 1.0f;
	public float fadeOutTime = 0.3f;
	public bool useFade = true;
	
	private float alpha;
	private Translator lang;
	
	/// <summary>
	/// Stays disabled so OnGUI draws nothing until the goal is activated.
	/// </summary>
	void Start() {
		lang = Languages.GetTranslator("tutorial");
		enabled = false;
	}
	public override void OnActivate() {
		enabled = true;
		StartCoroutine("DisplayText");
	}
	
	private IEnumerator DisplayText() {
		Timer t = new Timer(fadeInTime);
		if(useFade) {
			while(!t.expired) {
				alpha = t.progress;
				yield return 0;
			}
		}
		else alpha = 1;
		
		// Reuses one timer for all three phases, changing its duration and restarting it each time.
		t.duration = upTime;
		t.Reset();
		while(!t.expired) yield return 0;
		
		t.duration = fadeOutTime;
		t.Reset();
		// Without fading, the text shows at full alpha until the hold ends.
		if(useFade) {
			while(!t.expired) {
				alpha = 1 - t.progress;
				yield return 0;
			}
		}
		
		alpha = 0;
		completed = true;
	}
	
	void OnGUI() {
		Color tranColor = new Color();
		tranColor.r = 1f;
		tranColor.g = 1f;
		tranColor.b = 1f;
		tranColor.a = alpha;
		GUI.color = tranColor;
		
		GUI.Label(Master2D.Rectangle(rect), lang.Translate(text), style);
	}
}
