/*
 * Builds textured quads by hand into fixed-size vertex and index arrays and draws them with the
 * material's effect. A caller calls Begin, then for each quad adds four vertices with Position,
 * each followed by TextureCoord, and one Quad call, then End. Draw renders whatever has been
 * accumulated since the last Begin.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
	public class ManualObject : GraphicsObject	{
        private VertexDeclaration vertexDeclaration_;
        private int quadCount_;
        private VertexPositionTexture[] vertices_;
        private int indexBufferIndex_ = 0;
        private int vertexIndex_ = 0;
        private Material material_;
        private short[] indices_;

        public ManualObject(GraphicsDevice graphics, Material material, int quadCount)
		{
            material_ = material;
            quadCount_ = quadCount;

            // Capacity is fixed at construction: four vertices and six indices per quad, and
            // writing past it throws.
            vertices_ = new VertexPositionTexture[4 * quadCount_];
            vertexDeclaration_ = new VertexDeclaration(graphics, VertexPositionTexture.VertexElements);
            indices_ = new short[6 * quadCount_];

            RenderQueue = 2;
		}

        public void Begin()
        {
            // Only the write cursors are reset; old vertex data stays in place and is overwritten.
            vertexIndex_ = 0;
            indexBufferIndex_ = 0;
        }

        public override void Draw(GraphicsDevice graphics, Camera camera)
        {
            if (vertexIndex_ <= 0)
                return;

            GraphicsSystem.Instance.PopulateAutoShaderParameters(ref World, camera, material_.AutoShaderParameters);

            graphics.VertexDeclaration = vertexDeclaration_;

            material_.Effect.Begin();

            foreach (EffectPass pass in material_.Effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // The primitive count is vertexIndex_/2 because each four-vertex quad is two
                // triangles; for 8 vertices this draws 4 triangles from 12 indices.
                graphics.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices_, 0, vertexIndex_, indices_, 0, vertexIndex_ / 2);
                pass.End();
            }

            material_.Effect.End();
        }

        public void End()
        {
            // Checks that only whole quads were written, as Draw's triangle count assumes.
            Trace.Assert(vertexIndex_ % 4 == 0);
        }

        public void Position(Vector3 position)
        {
            vertices_[vertexIndex_].Position = position;
            ++vertexIndex_;
        }

        public void Position(float x, float y, float z)
        {
            Position(new Vector3(x, y, z));
        }

        /// <summary>
        /// Indices are absolute vertex positions in the array, and each quad is split into the
        /// triangles (d,c,b) and (d,b,a).
        /// </summary>
        public void Quad(ushort a, ushort b, ushort c, ushort d)
        {
            indices_[indexBufferIndex_]     = (short)d;
            indices_[indexBufferIndex_ + 1] = (short)c;
            indices_[indexBufferIndex_ + 2] = (short)b;
            indices_[indexBufferIndex_ + 3] = (short)d;
            indices_[indexBufferIndex_ + 4] = (short)b;
            indices_[indexBufferIndex_ + 5] = (short)a;

            indexBufferIndex_ += 6;
        }

        public void TextureCoord(float u, float v)
        {
            // Applies to the most recently added vertex, so it must follow a Position call.
            vertices_[vertexIndex_ - 1].TextureCoordinate = new Vector2(u, v);
        }
	}
}
