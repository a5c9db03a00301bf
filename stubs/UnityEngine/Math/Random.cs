// Stand-in of the engine's Random, written from its callers.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);

		// The host calls this to make a run repeatable.
		internal static void Seed(int seed) { rng = new System.Random(seed); }

		// 0..1, both ends included.
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		public static float Range(float min, float max) => min + (max - min) * value;

		// max excluded; with min > max the result lies in (max, min], as the engine does.
		public static int Range(int min, int max)
		{
			if (min < max) return min + rng.Next(max - min);
			if (min > max) return min - rng.Next(min - max);
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = rng.NextDouble() * 2.0 - 1.0, a = rng.NextDouble() * Math.PI * 2.0;
				double s = Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(s * Math.Cos(a)), (float)(s * Math.Sin(a)), (float)z);
			}
		}

	}
}
