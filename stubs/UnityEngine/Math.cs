// Stand-in for Unity's maths types: Vector2, Vector3, Quaternion (as Euler angles), Color, Rect, Mathf, Random.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public static Vector2 one { get { return new Vector2 (1, 1); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt (sqrMagnitude); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public void Normalize () { this = normalized; }
		public static float Distance (Vector2 a, Vector2 b) { return (a - b).magnitude; }

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator * (float d, Vector2 a) { return a * d; }
		public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }
		public static bool operator == (Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }

		public override string ToString () { return string.Format (CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) : this (x, y, 0) { }

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		public override string ToString () { return string.Format (CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	// Holds the Euler angles, each in [0, 360).
	public struct Quaternion
	{
		/// <summary>
		/// Keeps the wrapped angles as given, with no x, y, z, w components; Unity's Quaternion
		/// stores four components and derives eulerAngles from them, so it can report other angles
		/// for the same rotation.
		/// </summary>
		public Vector3 eulerAngles;

		public static Quaternion Euler (float x, float y, float z)
		{
			return new Quaternion { eulerAngles = new Vector3 (Mathf.Repeat (x, 360), Mathf.Repeat (y, 360), Mathf.Repeat (z, 360)) };
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }

		public static Color white { get { return new Color (1, 1, 1); } }
		public static Color black { get { return new Color (0, 0, 0); } }
		public static Color red { get { return new Color (1, 0, 0); } }

		public static Color operator * (Color p, Color q) { return new Color (p.r * q.r, p.g * q.g, p.b * q.b, p.a * q.a); }
		public static bool operator == (Color p, Color q)
		{
			float r = p.r - q.r, g = p.g - q.g, b = p.b - q.b, a = p.a - q.a;
			return r * r + g * g + b * b + a * a < 1e-10f;
		}
		public static bool operator != (Color p, Color q) { return !(p == q); }
		public static Color Lerp (Color p, Color q, float t)
		{
			t = Mathf.Clamp01 (t);
			return new Color (p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
		}

		public override string ToString () { return string.Format (CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180;

		public static float Sin (float f) { return (float)Math.Sin (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Sign (float f) { return f >= 0 ? 1 : -1; }
		public static float Max (float a, float b) { return a > b ? a : b; }
		public static float Min (float a, float b) { return a < b ? a : b; }
		public static float Max (params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (float f in v) m = Max (m, f); return m; }
		public static float Min (params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (float f in v) m = Min (m, f); return m; }
		public static int RoundToInt (float f) { return (int)Math.Round (f); }
		public static float Clamp01 (float f) { return f < 0 ? 0 : f > 1 ? 1 : f; }

		public static float Repeat (float t, float length)
		{
			return Math.Clamp (t - (float)Math.Floor (t / length) * length, 0, length);
		}

		public static float DeltaAngle (float current, float target)
		{
			float d = Repeat (target - current, 360);
			return d > 180 ? d - 360 : d;
		}

		public static float MoveTowards (float current, float target, float maxDelta)
		{
			return Math.Abs (target - current) <= maxDelta ? target : current + Sign (target - current) * maxDelta;
		}

		public static float MoveTowardsAngle (float current, float target, float maxDelta)
		{
			float d = DeltaAngle (current, target);
			return -maxDelta < d && d < maxDelta ? target : MoveTowards (current, current + d, maxDelta);
		}

		// Smooth gradient noise in [0, 1], the same for the same point.
		public static float PerlinNoise (float x, float y)
		{
			int ix = (int)Math.Floor (x), iy = (int)Math.Floor (y);
			float fx = x - ix, fy = y - iy, u = Fade (fx), v = Fade (fy);
			float n0 = Lerp (Grad (ix, iy, fx, fy), Grad (ix + 1, iy, fx - 1, fy), u);
			float n1 = Lerp (Grad (ix, iy + 1, fx, fy - 1), Grad (ix + 1, iy + 1, fx - 1, fy - 1), u);
			// Clamped to [0, 1] and built on its own hash, so its values differ from Unity's
			// PerlinNoise, which can stray slightly outside that range.
			return Clamp01 (0.5f + 0.7071f * Lerp (n0, n1, v));
		}

		static float Fade (float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
		static float Lerp (float a, float b, float t) { return a + (b - a) * t; }

		static float Grad (int x, int y, float dx, float dy)
		{
			int h = unchecked (x * 374761393 + y * 668265263);
			h = unchecked ((h ^ (h >> 13)) * 1274126177);
			double angle = (h & 255) * Math.PI / 128;
			return (float)(dx * Math.Cos (angle) + dy * Math.Sin (angle));
		}
	}

	// System.Random underneath, seeded with 0 until InitState, so runs repeat.
	public static class Random
	{
		static System.Random random = new System.Random (0);

		public static void InitState (int seed) { random = new System.Random (seed); }
		/// <summary>
		/// NextDouble never reaches 1, so value lies in [0, 1) and the float Range never returns
		/// max, while Unity's Random.value and float Range include both ends.
		/// </summary>
		public static float value { get { return (float)random.NextDouble (); } }
		public static float Range (float min, float max) { return min + (max - min) * value; }
		public static int Range (int min, int max) { return max > min ? random.Next (min, max) : min; }

		public static Vector2 insideUnitCircle {
			get {
				float angle = value * 2 * Mathf.PI, radius = (float)Math.Sqrt (value);
				return new Vector2 (radius * Mathf.Cos (angle), radius * Mathf.Sin (angle));
			}
		}
	}
}
