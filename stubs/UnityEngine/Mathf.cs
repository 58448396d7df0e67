// Stand-in for Unity's Mathf and Random.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Sign(float f) { return f >= 0 ? 1 : -1; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// The value never reaches 1 here, since NextDouble excludes it, unlike Unity, whose
		/// Random.value includes 1.0.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
	}
}
