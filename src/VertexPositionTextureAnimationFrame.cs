/*
 * Describes the vertex layout for this format through a static element array; instances of the
 * struct carry no fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
	public struct VertexPositionTextureAnimationFrame
	{
		public static VertexElement[] VertexElement {
			get { return vertexElements; }
		}

		/// <summary>
		/// Position takes bytes 0–11, the texture coordinate bytes 12–19, and one float at byte 20
		/// is read as texture coordinate 1, giving a 24-byte stride on stream 0.
		/// </summary>
		private static VertexElement[] vertexElements = new VertexElement[]
		{
			new VertexElement( 0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0 ),
			new VertexElement( 0, sizeof(float)*3, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0 ),
			new VertexElement( 0, sizeof(float)*5, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1 )
		};
	}
}
