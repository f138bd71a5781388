// Stand-in for XNA 3.1's VertexElement, VertexDeclaration and VertexPositionTexture: headless; a declaration only
// keeps its elements.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public struct VertexElement
	{
		public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
			VertexElementUsage elementUsage, byte usageIndex)
		{
			Stream = stream; Offset = offset; VertexElementFormat = elementFormat;
			VertexElementMethod = elementMethod; VertexElementUsage = elementUsage; UsageIndex = usageIndex;
		}

		public short Stream { get; set; }
		public short Offset { get; set; }
		public VertexElementFormat VertexElementFormat { get; set; }
		public VertexElementMethod VertexElementMethod { get; set; }
		public VertexElementUsage VertexElementUsage { get; set; }
		public byte UsageIndex { get; set; }
	}

	public class VertexDeclaration : GraphicsResource
	{
		internal readonly VertexElement[] Elements;

		/// <summary>
		/// graphicsDevice is neither checked nor kept here, unlike XNA, where a declaration belongs
		/// to the device it was made for.
		/// </summary>
		public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
		{
			if (elements == null) throw new ArgumentNullException("elements");
			Elements = (VertexElement[])elements.Clone();
		}
	}

	public struct VertexPositionTexture
	{
		public Vector3 Position;
		public Vector2 TextureCoordinate;

		public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }

		public static readonly VertexElement[] VertexElements =
		{
			new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
			new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
		};
	}

	public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color, Byte4, Short2, Short4 }
	public enum VertexElementMethod { Default, UV, LookUp, LookUpPresampled }
	public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, PointSize, TextureCoordinate, Tangent, Binormal, TessellateFactor, Color, Fog, Depth, Sample }
}
