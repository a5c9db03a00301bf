/*
 * Circles the camera around the player's foot helper at a fixed offset and shows translated
 * movement help while active.
 */
using UnityEngine;

public class CameraCircle : CameraBase
{
	Transform target;
	public Vector3 distance;
	public float upOffset;
	public float speed;

	Translator translator;
	public GUIStyle style;
	
	void Start()
	{
		translator = Languages.GetTranslator("missions");

		SetTarget(GameObject.FindWithTag("Player"));
	}
	public void SetTarget(GameObject t)
	{
		target = Utils.Find(t, "L_Foot Helper").transform;
	}
	public override void GetPositionAndLookVector (ref Vector3 pos, ref Vector3 forward)
	{
		// The offset turns about world up at speed degrees per second of game time.
		Vector3 relativePos = Quaternion.Euler(0, Time.time*speed, 0)*distance;
		pos = target.position + relativePos;
		// Aims back at the orbit centre, raised by upOffset.
		forward = Vector3.up*upOffset - relativePos;
	}

	void OnGUI()
	{
		if(isActive)
		{
			const string title = "START_HELP_TEXT";
			string text = translator.Translate("MoveHelpText");
			Master2D.TextWithDropShadow(title, text, style, Color.black, new Vector2(2,2));
		}
	}
}
