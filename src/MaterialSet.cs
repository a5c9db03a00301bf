/*
 * Serializable color and shininess preset. icon returns fixedIcon when it is set, otherwise the
 * value last assigned.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MaterialSet : Iconic
{
	public Texture fixedIcon;
	public bool useDefault;
	public Color mainColor = Color.white;
	public Color reflectionColor = Color.white;
	public Color specularColor = Color.white;
	public float shininess;
	private Texture _icon;
	
	public Texture icon {
		get {if (fixedIcon!=null) return fixedIcon; return _icon;}
		set {_icon=value;}
	}
}
