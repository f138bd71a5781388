// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Vector4: a mutable struct (the game keeps texture rectangles in it).
using System.Globalization;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Unlike XNA's Vector4, this stub has no Length, Normalize, Dot, Lerp or Transform, and no
	/// single-value or Vector2-based constructor; only arithmetic, equality and formatting exist.
	/// </summary>
	public struct Vector4 : System.IEquatable<Vector4>
	{
		public float X, Y, Z, W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }

		public static Vector4 Zero { get { return new Vector4(); } }
		public static Vector4 One { get { return new Vector4(1, 1, 1, 1); } }

		internal SN.Vector4 Num { get { return new SN.Vector4(X, Y, Z, W); } }
		internal static Vector4 From(SN.Vector4 v) { return new Vector4(v.X, v.Y, v.Z, v.W); }

		public static Vector4 operator +(Vector4 a, Vector4 b) { return From(a.Num + b.Num); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return From(a.Num - b.Num); }
		public static Vector4 operator -(Vector4 v) { return From(-v.Num); }
		public static Vector4 operator *(Vector4 a, Vector4 b) { return From(a.Num * b.Num); }
		public static Vector4 operator *(Vector4 v, float s) { return From(v.Num * s); }
		public static Vector4 operator *(float s, Vector4 v) { return From(v.Num * s); }
		public static Vector4 operator /(Vector4 a, Vector4 b) { return From(a.Num / b.Num); }
		public static Vector4 operator /(Vector4 v, float s) { return From(v.Num / s); }
		public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
		public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

		public bool Equals(Vector4 other) { return this == other; }
		public override bool Equals(object obj) { return obj is Vector4 && this == (Vector4)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode() ^ W.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + " Z:" + Z.ToString(c) + " W:" + W.ToString(c) + "}";
		}
	}
}
