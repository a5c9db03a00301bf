using UnityEngine;

[System.Serializable]
public class MaterialPreset
{
	public float mainColorHue;
	/// <summary>
	/// Lightness values appear to be 0..1, so 0.5 is mid.
	/// </summary>
	public float mainColorLightness = 0.5f;
	public float highlightHue;
	public float highlightLightness = 0.5f;
	/// <summary>
	/// Index into the material list.
	/// </summary>
	public int materialSelect = 1; // material 
	public int effectMainSelect = 1; // effect that will be used
	public int effectHighlightSelect = 1; // effect that will be used
	public string buttonRectName = "PRESET BUTTON"; // button designator
	public Texture2D icon; // icon of preset button
}
