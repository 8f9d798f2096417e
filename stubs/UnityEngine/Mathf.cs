// Stand-in for Unity's engine (UnityEngine): Mathf and a seedable Random.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }

		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			return d > 180f ? d - 360f : d;
		}
	}

	// One shared generator; InitState(seed) makes runs repeatable.
	public static class Random
	{
		private static System.Random rng = new System.Random();

		public static void InitState(int seed)
		{
			rng = new System.Random(seed);
		}

		/// <summary>
		/// Always below 1, because NextDouble never returns 1, unlike Unity, whose value can be
		/// exactly 1.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }

		// Max excluded.
		public static int Range(int min, int max)
		{
			return max > min ? rng.Next(min, max) : min;
		}

		/// <summary>
		/// Never returns max itself here, while Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)rng.NextDouble() * (max - min);
		}
	}
}
