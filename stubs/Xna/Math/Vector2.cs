// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Vector2: a mutable struct; the math is System.Numerics'.
using System.Globalization;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// XNA's Transform, Clamp, Min, Max, Reflect and the ref/out overloads are absent from this
	/// stub.
	/// </summary>
	public struct Vector2 : System.IEquatable<Vector2>
	{
		public float X, Y;

		public Vector2(float x, float y) { X = x; Y = y; }
		public Vector2(float value) { X = Y = value; }

		public static Vector2 Zero { get { return new Vector2(); } }
		public static Vector2 One { get { return new Vector2(1, 1); } }
		public static Vector2 UnitX { get { return new Vector2(1, 0); } }
		public static Vector2 UnitY { get { return new Vector2(0, 1); } }

		internal SN.Vector2 Num { get { return new SN.Vector2(X, Y); } }
		internal static Vector2 From(SN.Vector2 v) { return new Vector2(v.X, v.Y); }

		public float Length() { return Num.Length(); }
		public float LengthSquared() { return Num.LengthSquared(); }
		public void Normalize() { this = Normalize(this); }
		public static Vector2 Normalize(Vector2 value) { return From(SN.Vector2.Normalize(value.Num)); }
		public static float Distance(Vector2 a, Vector2 b) { return SN.Vector2.Distance(a.Num, b.Num); }
		public static float DistanceSquared(Vector2 a, Vector2 b) { return SN.Vector2.DistanceSquared(a.Num, b.Num); }
		public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float amount) { return a + (b - a) * amount; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator -(Vector2 v) { return new Vector2(-v.X, -v.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 v, float s) { return new Vector2(v.X * s, v.Y * s); }
		public static Vector2 operator *(float s, Vector2 v) { return v * s; }
		public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
		public static Vector2 operator /(Vector2 v, float s) { return new Vector2(v.X / s, v.Y / s); }
		public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public bool Equals(Vector2 other) { return this == other; }
		public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + "}";
		}
	}
}
