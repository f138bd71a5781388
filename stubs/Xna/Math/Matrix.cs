// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Matrix: a mutable struct with fields M11..M44, row vectors
// (v * M, translation in M41..M43), right-handed. Inversion, decomposition, look-at, perspective, billboards and
// rotations hand on to System.Numerics.Matrix4x4, which keeps the same layout and conventions.
using System.Globalization;
using System.Runtime.CompilerServices;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Only the members shown here exist. Code that calls XNA's Transpose, Lerp, CreateOrthographic
	/// or most of the ref/out overloads will not build against this stub.
	/// </summary>
	public struct Matrix : System.IEquatable<Matrix>
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static Matrix Identity { get { return From(SN.Matrix4x4.Identity); } }

		// Both structs are sixteen floats in the same order, so the conversions reinterpret the bytes.
		internal SN.Matrix4x4 Num { get { Matrix m = this; return Unsafe.As<Matrix, SN.Matrix4x4>(ref m); } }
		internal static Matrix From(SN.Matrix4x4 m) { return Unsafe.As<SN.Matrix4x4, Matrix>(ref m); }

		public Vector3 Right { get { return new Vector3(M11, M12, M13); } set { M11 = value.X; M12 = value.Y; M13 = value.Z; } }
		public Vector3 Left { get { return -Right; } set { Right = -value; } }
		public Vector3 Up { get { return new Vector3(M21, M22, M23); } set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
		public Vector3 Down { get { return -Up; } set { Up = -value; } }
		public Vector3 Backward { get { return new Vector3(M31, M32, M33); } set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
		public Vector3 Forward { get { return -Backward; } set { Backward = -value; } }
		public Vector3 Translation { get { return new Vector3(M41, M42, M43); } set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }

		public static Matrix CreateTranslation(Vector3 position) { return From(SN.Matrix4x4.CreateTranslation(position.Num)); }
		public static Matrix CreateTranslation(float x, float y, float z) { return From(SN.Matrix4x4.CreateTranslation(x, y, z)); }
		public static Matrix CreateScale(float scale) { return From(SN.Matrix4x4.CreateScale(scale)); }
		public static Matrix CreateScale(float x, float y, float z) { return From(SN.Matrix4x4.CreateScale(x, y, z)); }
		public static Matrix CreateScale(Vector3 scales) { return From(SN.Matrix4x4.CreateScale(scales.Num)); }
		public static Matrix CreateRotationX(float radians) { return From(SN.Matrix4x4.CreateRotationX(radians)); }
		public static Matrix CreateRotationY(float radians) { return From(SN.Matrix4x4.CreateRotationY(radians)); }
		public static Matrix CreateRotationZ(float radians) { return From(SN.Matrix4x4.CreateRotationZ(radians)); }
		public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return From(SN.Matrix4x4.CreateFromAxisAngle(axis.Num, angle)); }
		public static Matrix CreateFromQuaternion(Quaternion quaternion) { return From(SN.Matrix4x4.CreateFromQuaternion(quaternion.Num)); }
		public static void CreateFromQuaternion(ref Quaternion quaternion, out Matrix result) { result = CreateFromQuaternion(quaternion); }
		public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			return From(SN.Matrix4x4.CreateLookAt(cameraPosition.Num, cameraTarget.Num, cameraUpVector.Num));
		}
		public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
		{
			return From(SN.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
		}
		public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up)
		{
			return From(SN.Matrix4x4.CreateWorld(position.Num, forward.Num, up.Num));
		}
		// A missing forward vector counts as Vector3.Forward; it is used only where the object sits at the camera
		// (or, for objectForwardVector, lies along the rotation axis).
		public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Vector3? cameraForwardVector)
		{
			return From(SN.Matrix4x4.CreateBillboard(objectPosition.Num, cameraPosition.Num, cameraUpVector.Num,
				(cameraForwardVector ?? Vector3.Forward).Num));
		}
		public static Matrix CreateConstrainedBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 rotateAxis,
			Vector3? cameraForwardVector, Vector3? objectForwardVector)
		{
			return From(SN.Matrix4x4.CreateConstrainedBillboard(objectPosition.Num, cameraPosition.Num, rotateAxis.Num,
				(cameraForwardVector ?? Vector3.Forward).Num, (objectForwardVector ?? Vector3.Forward).Num));
		}

		// A singular matrix has no inverse: the result is then all NaN.
		public static Matrix Invert(Matrix matrix)
		{
			SN.Matrix4x4 inverse;
			SN.Matrix4x4.Invert(matrix.Num, out inverse);
			return From(inverse);
		}
		public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
		{
			SN.Vector3 s, t;
			SN.Quaternion r;
			bool ok = SN.Matrix4x4.Decompose(Num, out s, out r, out t);
			scale = Vector3.From(s);
			rotation = Quaternion.From(r);
			translation = Vector3.From(t);
			return ok;
		}

		public static Matrix operator *(Matrix a, Matrix b) { return From(a.Num * b.Num); }
		public static Matrix operator *(Matrix m, float s) { return From(m.Num * s); }
		public static Matrix operator +(Matrix a, Matrix b) { return From(a.Num + b.Num); }
		public static Matrix operator -(Matrix a, Matrix b) { return From(a.Num - b.Num); }
		public static Matrix operator -(Matrix m) { return From(-m.Num); }
		public static bool operator ==(Matrix a, Matrix b) { return a.Num == b.Num; }
		public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }

		public bool Equals(Matrix other) { return this == other; }
		public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
		public override int GetHashCode() { return Num.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			float[] m = { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
			string s = "{ ";
			for (int i = 0; i < 16; i++)
				s += (i % 4 == 0 ? "{" : " ") + "M" + (i / 4 + 1) + (i % 4 + 1) + ":" + m[i].ToString(c) + (i % 4 == 3 ? "} " : "");
			return s + "}";
		}
	}
}
