// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Quaternion: a mutable struct; the math is System.Numerics',
// whose quaternion product and rotations follow XNA's.
using System.Globalization;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// XNA's Conjugate, Dot, Lerp, Concatenate and CreateFromYawPitchRoll are absent from this
	/// stub.
	/// </summary>
	public struct Quaternion : System.IEquatable<Quaternion>
	{
		public float X, Y, Z, W;

		public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public Quaternion(Vector3 vectorPart, float scalarPart) { X = vectorPart.X; Y = vectorPart.Y; Z = vectorPart.Z; W = scalarPart; }

		public static Quaternion Identity { get { return new Quaternion(0, 0, 0, 1); } }

		internal SN.Quaternion Num { get { return new SN.Quaternion(X, Y, Z, W); } }
		internal static Quaternion From(SN.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		public float Length() { return Num.Length(); }
		public void Normalize() { this = Normalize(this); }
		public static Quaternion Normalize(Quaternion q) { return From(SN.Quaternion.Normalize(q.Num)); }
		public static Quaternion Inverse(Quaternion q) { return From(SN.Quaternion.Inverse(q.Num)); }
		public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) { return From(SN.Quaternion.CreateFromAxisAngle(axis.Num, angle)); }
		public static Quaternion CreateFromRotationMatrix(Matrix matrix) { return From(SN.Quaternion.CreateFromRotationMatrix(matrix.Num)); }
		public static Quaternion Slerp(Quaternion a, Quaternion b, float amount) { return From(SN.Quaternion.Slerp(a.Num, b.Num, amount)); }

		public static Quaternion operator *(Quaternion a, Quaternion b) { return From(a.Num * b.Num); }
		public static Quaternion operator *(Quaternion q, float s) { return From(q.Num * s); }
		public static Quaternion operator +(Quaternion a, Quaternion b) { return From(a.Num + b.Num); }
		public static Quaternion operator -(Quaternion a, Quaternion b) { return From(a.Num - b.Num); }
		public static Quaternion operator -(Quaternion q) { return From(-q.Num); }
		public static bool operator ==(Quaternion a, Quaternion b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public bool Equals(Quaternion other) { return this == other; }
		public override bool Equals(object obj) { return obj is Quaternion && this == (Quaternion)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode() ^ W.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + " Z:" + Z.ToString(c) + " W:" + W.ToString(c) + "}";
		}
	}
}
