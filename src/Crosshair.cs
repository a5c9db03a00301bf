/*
 * Three crosshair states: none, insights and hit; none is the default.
 */
using UnityEngine;

public enum Crosshair {
	none,
	insights,
	hit
}
