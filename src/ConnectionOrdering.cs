/*
 * Sorts points by their bearing around a control point on the horizontal plane, measured clockwise
 * from forward.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectionOrdering : IComparer<Vector3> {
	Vector3 control;
	
	public ConnectionOrdering(Vector3 control) {
		this.control = control;
	}

	public static float CalculateAngle(Vector3 vector) {
		vector.y = 0;
		Vector3 normalized = vector.normalized;
	
		float angle = Vector3.Angle(normalized, Vector3.forward);
		float dot = Vector3.Dot(normalized, Vector3.right);
		
		// Angle alone spans 0 to 180, so leftward directions map to 180 to 360; a vector along -x
		// gives 270.
		if (dot < 0) {
			return 360 - angle;
		}
		return angle;
	}

	public int Compare(Vector3 lhs, Vector3 rhs) {
		return CalculateAngle(lhs - control).CompareTo(CalculateAngle(rhs - control));
	}
}
