/*
 * Keeps two Material lists, keys and values, hidden from the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwitchList : MonoBehaviour {
	[HideInInspector]
	public System.Collections.Generic.List<Material> keys;
	[HideInInspector]
	public List<Material> values;
}
