// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics.Viewport: the pixel rectangle and depth range that
// Project and Unproject map to and from. new Viewport() is all zeros; set the fields afterwards. The device's
// viewport has MinDepth 0 and MaxDepth 1, as XNA's does.
using SN = System.Numerics;

namespace Microsoft.Xna.Framework.Graphics
{
	public struct Viewport
	{
		public int X, Y, Width, Height;
		public float MinDepth, MaxDepth;

		public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }

		// World, view and projection in row-vector order, then the perspective divide; clip x, y in -1..1 become
		// pixels X..X+Width and Y..Y+Height (y down), clip depth 0..1 becomes MinDepth..MaxDepth.
		public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			SN.Vector4 clip = SN.Vector4.Transform(new SN.Vector4(source.Num, 1), (world * view * projection).Num);
			SN.Vector3 ndc = new SN.Vector3(clip.X, clip.Y, clip.Z) / clip.W;
			return new Vector3((ndc.X + 1) * 0.5f * Width + X, (1 - ndc.Y) * 0.5f * Height + Y,
				ndc.Z * (MaxDepth - MinDepth) + MinDepth);
		}

		// The inverse of Project: pixels and depth back to clip space, through the inverse of world * view *
		// projection, then divided by the resulting w.
		public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			SN.Vector4 ndc = new SN.Vector4((source.X - X) / Width * 2 - 1, 1 - (source.Y - Y) / Height * 2,
				(source.Z - MinDepth) / (MaxDepth - MinDepth), 1);
			SN.Vector4 p = SN.Vector4.Transform(ndc, Matrix.Invert(world * view * projection).Num);
			return new Vector3(p.X / p.W, p.Y / p.W, p.Z / p.W);
		}

		public override string ToString()
		{
			return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + " MinDepth:" + MinDepth + " MaxDepth:" + MaxDepth + "}";
		}
	}
}
