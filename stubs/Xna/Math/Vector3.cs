// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Vector3: a mutable struct with XNA's directions (right-handed,
// Forward = -Z); the math is System.Numerics', which keeps XNA's row-vector convention.
using System.Globalization;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Unlike XNA's Vector3, this stub has only the operators and static methods shown. Min, Max,
	/// Clamp, Reflect, the named Add, Subtract, Multiply and Divide methods and the ref/out
	/// overloads are absent, so code calling them does not build.
	/// </summary>
	public struct Vector3 : System.IEquatable<Vector3>
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
		public Vector3(float value) { X = Y = Z = value; }
		public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

		public static Vector3 Zero { get { return new Vector3(); } }
		public static Vector3 One { get { return new Vector3(1, 1, 1); } }
		public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
		public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
		public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
		public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 Down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 Right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 Left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }
		public static Vector3 Backward { get { return new Vector3(0, 0, 1); } }

		internal SN.Vector3 Num { get { return new SN.Vector3(X, Y, Z); } }
		internal static Vector3 From(SN.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

		public float Length() { return Num.Length(); }
		public float LengthSquared() { return Num.LengthSquared(); }
		public void Normalize() { this = Normalize(this); }
		public static Vector3 Normalize(Vector3 value) { return From(SN.Vector3.Normalize(value.Num)); }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return From(SN.Vector3.Cross(a.Num, b.Num)); }
		public static float Dot(Vector3 a, Vector3 b) { return SN.Vector3.Dot(a.Num, b.Num); }
		public static float Distance(Vector3 a, Vector3 b) { return SN.Vector3.Distance(a.Num, b.Num); }
		public static float DistanceSquared(Vector3 a, Vector3 b) { return SN.Vector3.DistanceSquared(a.Num, b.Num); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) { return a + (b - a) * amount; }
		public static Vector3 Transform(Vector3 position, Matrix matrix) { return From(SN.Vector3.Transform(position.Num, matrix.Num)); }
		public static Vector3 Transform(Vector3 value, Quaternion rotation) { return From(SN.Vector3.Transform(value.Num, rotation.Num)); }
		public static Vector3 TransformNormal(Vector3 normal, Matrix matrix) { return From(SN.Vector3.TransformNormal(normal.Num, matrix.Num)); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
		public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
		public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
		public static Vector3 operator *(float s, Vector3 v) { return v * s; }
		public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z); }
		public static Vector3 operator /(Vector3 v, float s) { return new Vector3(v.X / s, v.Y / s, v.Z / s); }
		public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public bool Equals(Vector3 other) { return this == other; }
		public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + " Z:" + Z.ToString(c) + "}";
		}
	}
}
