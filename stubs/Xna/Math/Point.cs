// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Point: an integer X, Y pair.
namespace Microsoft.Xna.Framework
{
	public struct Point : System.IEquatable<Point>
	{
		public int X, Y;

		public Point(int x, int y) { X = x; Y = y; }

		public static Point Zero { get { return new Point(); } }

		public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Point a, Point b) { return !(a == b); }
		public bool Equals(Point other) { return this == other; }
		public override bool Equals(object obj) { return obj is Point && this == (Point)obj; }
		public override int GetHashCode() { return X ^ (Y << 16); }
		public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
	}
}
