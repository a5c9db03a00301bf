/*
 * Bends a bone chain so the distance from its root to its end matches the distance to the target,
 * then turns the root so the chain points at the target. The bend is one weight shared by every
 * interior joint, searched for by stepping and then bisecting.
 */
using UnityEngine;

public class IKSimple : IKSolver {

	public int maxIterations = 100; // Maximum amount of simulation iterations

	public override void Solve(Transform[] bones, Vector3 target) {// Solve IK in preferred way
		Transform endBone = bones[bones.Length - 1];

		// These arrays store each joint's bend axis, its starting angle and its starting local
		// rotation. Every iteration rebuilds the rotations from these values, so changes do not
		// pile up from one pass to the next.
		Vector3[] originalPlainAxis = new Vector3[bones.Length - 2];
		float[] originalAngles = new float[bones.Length - 2];
		Quaternion[] originalLocalRotations = new Quaternion[bones.Length - 2];

		for (int i = 0; i < bones.Length - 2; i++) {
			// At start compute default simulation plane normals
			originalPlainAxis[i] = Vector3.Cross(bones[i + 1].position - bones[i].position, bones[i + 2].position - bones[i + 1].position);

			// This is to ensure the plane normal does not rotate together with the bones
			originalPlainAxis[i] = Quaternion.Inverse(bones[i].rotation) * originalPlainAxis[i];
			
			originalPlainAxis[i] = originalPlainAxis[i].normalized;

			originalAngles[i] = Vector3.Angle(bones[i + 1].position - bones[i].position, bones[i + 1].position - bones[i + 2].position);

			originalLocalRotations[i] = bones[i + 1].localRotation;
		}

		float[] legSegmentLength = new float[bones.Length - 1];

		float legLengthMax = 0;

		for (int i = 0; i < bones.Length - 1; i++) {
			legSegmentLength[i] = (bones[i + 1].position - bones[i].position).magnitude;
			legLengthMax += legSegmentLength[i];
		}
		// The tolerance is 0.1% of the chain's total length, so segments of 0.5 and 0.4 give
		// 0.0009.
		positionAccuracy = legLengthMax * 0.001f;

		float legLength = (endBone.position - bones[0].position).magnitude;
		float legTargetLength = (target - bones[0].position).magnitude;

		float legLengthMin = 0;
		float legLengthMean;

		bool isLongLeg = false;
		bool predicted = false;

		// If the target is farther than the chain's current reach, the search straightens the
		// chain. If it is nearer, the search bends it by another 30 degrees per step until the
		// chain falls short.
		if (legTargetLength > legLength) {
			isLongLeg = true;
			legLengthMean = 1;
		} else {
			predicted = true;
			legLengthMean = 1;
		}
		
		int iterations = 0;
		while (Mathf.Abs(legLength - legTargetLength) > positionAccuracy && iterations < maxIterations) { // The Bisection method with a focus ;)
			iterations++;

			float legLengthWeight;

			if (!isLongLeg) {
				legLengthWeight = legLengthMean;
			} else {
				// The weight is the midpoint of the bracket between legLengthMin and
				// legLengthMean.
				legLengthWeight = (legLengthMin + legLengthMean)/2;
			}

			for (int i = 0; i < bones.Length - 2; i++) {
				float angle;

				if (!predicted) {
					// A weight of 0 makes the joint fully straight and a weight of 1 keeps its
					// starting angle. For example, a start of 120 and a weight of 0.5 give 150.
					angle = Mathf.Lerp(180, originalAngles[i], legLengthWeight);
				} else {
					angle = originalAngles[i] * (1 - legLengthWeight) + (originalAngles[i] - 30) * legLengthWeight;
				}
				float plainAngleOffset = originalAngles[i] - angle;

				// Compute limited joint bending solution
				Quaternion pull = Quaternion.AngleAxis(plainAngleOffset, originalPlainAxis[i]);
				Quaternion localRotation = pull * originalLocalRotations[i];
				bones[i + 1].localRotation = localRotation; // Push the results to the IK chain
			}

			legLength = (endBone.position - bones[0].position).magnitude; // Check current leg length

			if (legTargetLength > legLength) {
				isLongLeg = true; // Tracking leg state ...
			}

			if (isLongLeg) {
				if (legTargetLength > legLength) {
					legLengthMean = legLengthWeight;
				} else {				
					legLengthMin = legLengthWeight;
				}

				// If the bracket shrinks toward zero, even a straight chain falls short, so the
				// loop stops.
				if (legLengthMean < 0.01f) {
					break;
				}
			} else {
				legLengthMin = legLengthMean;
				legLengthMean++;
			}
		}

		bones[0].rotation = Quaternion.AngleAxis(Vector3.Angle(endBone.position - bones[0].position, target - bones[0].position), Vector3.Cross(endBone.position - bones[0].position, target - bones[0].position)) * bones[0].rotation; // Rotate the chain to target		
	}
}
