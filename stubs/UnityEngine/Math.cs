// Stand-in for UnityEngine's Vector2, Vector3, Quaternion, Color, Color32, Mathf and Random (the engine is not available here).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	[Serializable]
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	// Nothing here rotates: the identity is the only rotation.
	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
	}

	[Serializable]
	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	[Serializable]
	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Mathf
	{
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	// Unity's rules: Range(int, int) excludes max, Range(float, float) includes it; InitState makes a run repeatable.
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>
		/// A seed yields System.Random's sequence, which is not the one Unity produces for the same
		/// seed. Seeded runs repeat here, but they do not match the engine's numbers.
		/// </summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }

		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min > max) return max + 1 + rng.Next(min - max);
			return rng.Next(min, max);
		}

		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
