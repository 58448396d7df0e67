// Stand-in for Unity's math structs: Vector2, Vector3, Quaternion, Bounds, Rect.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override string ToString() { return $"({x:F1}, {y:F1})"; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public static float Distance(Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		internal static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return $"({x:F1}, {y:F1}, {z:F1})"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		/// <summary>
		/// This constructor is private here, unlike Unity's public one, so a rotation comes only
		/// from identity, Euler or products.
		/// </summary>
		Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Unity's order: about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
		}

		static Quaternion Axis(float ax, float ay, float az, float degrees)
		{
			float h = degrees * MathF.PI / 360f, s = MathF.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(h));
		}

		internal Quaternion Inverse() { return new Quaternion(-x, -y, -z, w); }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * q.Inverse();
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Bounds
	{
		public Vector3 center { get; private set; }
		public Vector3 size { get; private set; }

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public void Encapsulate(Bounds b)
		{
			Vector3 h = size * 0.5f, bh = b.size * 0.5f;
			Vector3 min = Min(center - h, b.center - bh), max = Max(center + h, b.center + bh);
			center = (min + max) * 0.5f;
			size = max - min;
		}

		static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z)); }
		static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z)); }
	}

	public struct Rect
	{
		public float height { get; set; }
	}
}
