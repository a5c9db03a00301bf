using UnityEngine;

/// <summary>
/// An interface to the functions offered by all curves, such as evaluation and
/// paramater construction.
/// </summary>
public interface Curve {
	/// <summary>
	/// Gets the euclidean length of the curve.
	/// </summary>
	/// <returns>
	/// The curve length in meters.
	/// </returns>
	float length { get; }
	
	/// <summary>
	/// Evaluates the curve at the given distance along it.
	/// </summary>
	/// <param name="time">
	/// The parameter at which to evaluate along the curve.
	/// The parameterization of the curves themselves are with respect to real euclidean
	/// distance, so the full range of values from 0 to length is valid.
	/// </param>
	/// <returns>
	/// The 3d point on the curve, given in world-space.
	/// </returns>
	Vector3 Evaluate(float time);
	
	/// <summary>
	/// Evaluates the derivative at the parameter along the curve
	/// </summary>
	/// <param name="time">
	/// The parameter at which to evaluate the derivative along the curve.
	/// This is a real distance, and must be from 0 to the curve length.
	/// </param>
	/// <returns>
	/// The direction and magnitude of the derivative at the point, in world-space.
	/// </returns>
	Vector3 Derivative(float time);

	/// <summary>
	/// Reparameterizes the curve by assuming that the current parameter is wrong.
	/// The derivative of the underlying bezier curve at the point gives us the appropriate
	/// vector which should be traveled along, and moving along that vector such that
	/// the distance to the point is equal to the real distance gives us a better approximation.
	/// </summary>
	/// <param name="time">
	/// The parameter to approximate with respect to true length.
	/// </param>
	/// <param name="iterations">
	/// The number of iterations to perform.
	/// </param>
	/// <returns>
	/// A value that is a better approximation of the true parameterization.
	/// </returns>
	float Reparameterize(float time, int iterations);
	
	/// <summary>
	/// Provided a point in domain space, finds the closest parameter along the curve.
	/// Approximation precision depends on iterations, number of control points, and how
	/// wacky the curve is.
	/// </summary>
	/// <param name="v">
	/// The point in world-space that should be approached.
	/// </param>
	/// <param name="iterations">
	/// The number of iterations of process of finding the closest parameter.
	/// </param>
	/// <param name="distance">
	/// The distance from the given point to the point on the curve.
	/// </param>
	/// <param name="time">
	/// The parameter at which the distance computed is minimized
	/// </param>
	/// <returns>
	/// The closest 3d point on the curve, given in world-space.
	/// </returns>
	Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time);
}
