/*
 * Serializable holder for a pattern texture and its normal map, with an icon exposed through the
 * Iconic property.
 */
using UnityEngine;

[System.Serializable]
public class PatternSet : Iconic {
	public Texture2D pattern;
	public Texture2D normal;
	public Texture _icon;
	public Texture icon {
		get { return _icon; }
		set { _icon = value; }
	}
}
