// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics.Color (3.1 keeps it in the Graphics namespace): four bytes
// R, G, B, A (not premultiplied), XNA 3.1's byte and float constructors and the named colours the game uses.
// As in XNA, new Color(1, 1, 1) with int literals picks the byte constructor (nearly black), new Color(1f, 1f, 1f)
// the float one (white).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public struct Color : IEquatable<Color>
	{
		public byte R, G, B, A;

		public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
		public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public Color(float r, float g, float b, float a) { R = ToByte(r); G = ToByte(g); B = ToByte(b); A = ToByte(a); }
		public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z, 1f) { }
		public Color(Vector4 vector) : this(vector.X, vector.Y, vector.Z, vector.W) { }
		public Color(Color rgb, byte a) { R = rgb.R; G = rgb.G; B = rgb.B; A = a; }

		static byte ToByte(float value) { return (byte)Math.Round(MathHelper.Clamp(value, 0, 1) * 255); }

		public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
		public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

		public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
		public static Color TransparentWhite { get { return new Color(255, 255, 255, 0); } }
		public static Color White { get { return new Color(255, 255, 255); } }
		public static Color Black { get { return new Color(0, 0, 0); } }
		public static Color Red { get { return new Color(255, 0, 0); } }
		public static Color Green { get { return new Color(0, 128, 0); } }
		public static Color Blue { get { return new Color(0, 0, 255); } }
		public static Color Yellow { get { return new Color(255, 255, 0); } }
		public static Color Gray { get { return new Color(128, 128, 128); } }
		public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
		public static Color Tomato { get { return new Color(255, 99, 71); } }

		public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public bool Equals(Color other) { return this == other; }
		public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
		public override int GetHashCode() { return R | (G << 8) | (B << 16) | (A << 24); }
		public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }
	}
}
