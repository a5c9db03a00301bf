/*
 * Nine anchor positions on a three-by-three grid, rows from upper to lower and columns left to
 * right, so MiddleRight is 1*3+2 = 5.
 */
using UnityEngine;

public enum AnchorExt {
	UpperLeft,
	UpperCenter,
	UpperRight,
	
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	
	LowerLeft,
	LowerCenter,
	LowerRight
}
