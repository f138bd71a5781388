// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics.GraphicsDevice: headless, nothing is
// rasterised. The device keeps the state set on it and records what each frame draws: SpriteBatch sprites and
// strings (as lines for the host's `screen` command) and the number of triangles drawn with DrawUserPrimitives and
// DrawUserIndexedPrimitives. Game.Run snapshots that record after each Draw.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	public class GraphicsDevice
	{
		internal readonly List<string> drawn = new List<string>();
		internal int triangles;
		internal string[] shown = new string[0];
		internal int shownTriangles;
		readonly Viewport backBuffer;

		internal GraphicsDevice(int width, int height)
		{
			backBuffer = new Viewport { Width = width, Height = height, MinDepth = 0, MaxDepth = 1 };
			Viewport = backBuffer;
		}

		public Viewport Viewport { get; set; }
		public DepthStencilBuffer DepthStencilBuffer { get; set; }
		public VertexDeclaration VertexDeclaration { get; set; }

		internal void BeginFrame() { drawn.Clear(); triangles = 0; }
		internal void EndFrame() { shown = drawn.ToArray(); shownTriangles = triangles; }

		public void Clear(Color color) { }
		public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

		/// As in XNA, setting a target sets the viewport to its size; null returns to the back buffer.
		public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
		{
			Viewport = renderTarget == null ? backBuffer
				: new Viewport { Width = renderTarget.Width, Height = renderTarget.Height, MinDepth = 0, MaxDepth = 1 };
		}

		public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
		{
			Count(primitiveType, primitiveCount);
		}

		public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
			short[] indexData, int indexOffset, int primitiveCount) where T : struct
		{
			Count(primitiveType, primitiveCount);
		}

		public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
			int[] indexData, int indexOffset, int primitiveCount) where T : struct
		{
			Count(primitiveType, primitiveCount);
		}

		void Count(PrimitiveType primitiveType, int primitiveCount)
		{
			if (VertexDeclaration == null) throw new InvalidOperationException("A valid vertex declaration must be set on the device before any draw operations may be performed.");
			if (primitiveType >= PrimitiveType.TriangleList) triangles += primitiveCount;
		}

	}

	[Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
	public enum PrimitiveType { PointList = 1, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }
}
