/*
 * Maps an input in 0..1 to an eased output through a cubic Bezier curve from (0,0) to (1,1). Bez2D
 * stores the cubic coefficients for x and y, solves x(t) = input for t with a few clamped Newton
 * steps, and returns y(t). EasingFunction wraps one such curve and provides preset ones.
 */
using UnityEngine;

internal class Bez2D {

	public static float bezierLengthPrecision = 100;
	public static int refinementIterations = 5;
	public static float veryLargeNumber = 10000000;

	private float A, B, C, D, E, F, G, H;

	public Bez2D(Vector2 controlPoint1, Vector2 controlPoint2) {
		Init(new Vector2(0,0), new Vector2(1,1), controlPoint1, controlPoint2);
	}
	public Bez2D(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
		Init(start, end, controlPoint1, controlPoint2);
	}

	void Init(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
		float x0 = start.x, y0 = start.y, x1 = controlPoint1.x, y1 = controlPoint1.y, x2 = controlPoint2.x, y2 = controlPoint2.y, x3 = end.x, y3 = end.y;

		// A through D are the power-basis coefficients of x(t); E through H are the same for y(t).
		A = x3 - 3*x2 + 3*x1 - x0;
		B = 3*x2 - 6*x1 + 3*x0;
		C = 3*x1 - 3*x0;
		D = x0;

		E = y3 - 3*y2 + 3*y1 - y0;
		F = 3*y2 - 6*y1 + 3*y0;
		G = 3*y1 - 3*y0;
		H = y0;


	}

	public float BezierFunction(float x) {
		float u = x;

		// apply Newton's method several times to refine value of t
		// for which xFromT(t) ~ x

		for (int i = 0; i < refinementIterations; i++) {
			float currentx = xFromT(u);
			float currentslope = slopeFromT(u);
			// Clamping keeps a near-zero derivative from producing a huge step.
			currentslope = Mathf.Clamp(currentslope, -veryLargeNumber, veryLargeNumber);
			// slopeFromT returns dt/dx, so multiplying the error by it is a Newton step; u stays
			// clamped to 0..1.
			u -= (currentx - x)*(currentslope);
			u = Mathf.Clamp(u, 0, 1);
		}

		float y = yFromT(u);

		return y;
	}

	public float slopeFromT(float t) {
		float dtdx = 1.0f / (3.0f*A*t*t + 2.0f*B*t + C); 

		return dtdx;
	}
	
	// [from x to t]
	//      xt = A(t^3) + B(t^2) + Ct + D
	public float xFromT(float t) {
		float xt = A*(t*t*t) + B*(t*t) + C*t + D; 
		return xt;
	}

	// [from y to t]
	//      yt = E(t^3) + F(t^2) + Gt + H
	public float yFromT(float t) {
		float yt = E*(t*t*t) + F*(t*t) + G*t + H;
		return yt;
	}

}

public class EasingFunction {
	
	Bez2D curve;

	public static readonly EasingFunction easeOut = new EasingFunction(new Vector2(0.4f, 0.9f), new Vector2(0.5f, 0.9f));
	public static readonly EasingFunction easeIn = new EasingFunction(new Vector2(0.9f, 0.4f), new Vector2(0.9f, 0.5f));
	/// <summary>
	/// Example: Ease(0.5) starts at u 0.5, where x is already 0.5, and returns y(0.5) = -2/8 + 3/4
	/// = 0.5.
	/// </summary>
	public static readonly EasingFunction easeInOut = new EasingFunction(new Vector2(0.42f, 0), new Vector2(0.58f, 1));
	public static readonly EasingFunction easeInOutMild = new EasingFunction(new Vector2(0.1f, 0), new Vector2(0.9f, 1));

	public EasingFunction(Vector2 control1, Vector2 control2) {
		curve = new Bez2D(control1, control2);
	}

	public float Ease(float val) {
		
		return curve.BezierFunction(val);
	}
}
