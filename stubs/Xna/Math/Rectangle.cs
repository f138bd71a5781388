// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Rectangle: integer X, Y, Width, Height (y grows downwards).
namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// XNA's Intersects, Offset, Inflate, Location and the Point overload of Contains are absent
	/// here.
	/// </summary>
	public struct Rectangle : System.IEquatable<Rectangle>
	{
		public int X, Y, Width, Height;

		public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

		public static Rectangle Empty { get { return new Rectangle(); } }
		public int Left { get { return X; } }
		public int Right { get { return X + Width; } }
		public int Top { get { return Y; } }
		public int Bottom { get { return Y + Height; } }

		public bool Contains(int x, int y) { return x >= X && x < X + Width && y >= Y && y < Y + Height; }

		public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
		public bool Equals(Rectangle other) { return this == other; }
		public override bool Equals(object obj) { return obj is Rectangle && this == (Rectangle)obj; }
		public override int GetHashCode() { return X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24); }
		public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
	}
}
