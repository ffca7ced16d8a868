// Stand-in for the Unity engine's maths types (not the real engine): Mathf, Vector2, Vector3, Quaternion, Color, Rect and Bounds.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Mathf
	{
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); } // halves to even, as Unity's
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		}

		internal static string Format(params float[] values)
		{
			string[] parts = new string[values.Length];
			for (int i = 0; i < values.Length; i++) parts[i] = values[i].ToString("F2", CultureInfo.InvariantCulture);
			return "(" + string.Join(", ", parts) + ")";
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public override string ToString() { return Mathf.Format(x, y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public override string ToString() { return Mathf.Format(x, y, z); }
	}

	// Rotations are ignored: identity is the only value.
	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public override string ToString() { return "RGBA" + Mathf.Format(r, g, b, a); }
	}

	public struct Rect
	{
		float xMin;
		float yMin;
		float w;
		float h;

		public Rect(float x, float y, float width, float height)
		{
			xMin = x;
			yMin = y;
			w = width;
			h = height;
		}

		public Rect(Rect source) : this(source.xMin, source.yMin, source.w, source.h)
		{
		}

		/// <summary>
		/// Only x, width and height are exposed as properties here; Unity's Rect also has y.
		/// </summary>
		public float x { get { return xMin; } set { xMin = value; } }
		public float width { get { return w; } set { w = value; } }
		public float height { get { return h; } set { h = value; } }
		public override string ToString() { return "Rect" + Mathf.Format(xMin, yMin, w, h); }
	}

	/// <summary>
	/// An empty struct in this stub; Unity's Bounds carries a center and extents.
	/// </summary>
	public struct Bounds
	{
	}
}
