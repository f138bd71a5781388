/*
 * Quad is a sized rectangle drawn through a shared BatchedQuads renderable that is looked up by
 * name. Create uses the batch's preferred size and render queue unless these are passed in.
 * GetRenderable returns that batch rather than the quad itself.
 */
#region C#/XNA  Usings
using Microsoft.Xna.Framework;
#endregion

namespace MIRELIX
{
	public class Quad : GraphicsObject
	{
		public float HalfWidth;
		public float HalfHeight;

		public Vector4 TexcoordRectangle = new Vector4(0, 0, 1, 1);

        BatchedQuads batchQuads_;

		public Vector3 Direction = Vector3.UnitZ;
		
		private Quad(BatchedQuads batchQuads, float width, float height, int renderQueue)
            : base(renderQueue)
		{
			// Stores half extents; for example, a width of 4 gives a HalfWidth of 2.
			HalfWidth = width / 2;
			HalfHeight = height / 2;
			batchQuads_ = batchQuads;
		}
		
        public static Quad Create(string quadName)
		{
            BatchedQuads batchedQuads = BatchedQuads.GetBatchedQuads(quadName);
            return new Quad(batchedQuads, batchedQuads.PreferredWidth, batchedQuads.PreferredHeight, batchedQuads.PreferredRenderQueue);
		}
		
		public static Quad Create(string quadName, 
								  float width,
								  float height, 
								  int renderQueue)
		{	
            return new Quad(BatchedQuads.GetBatchedQuads(quadName), width, height, renderQueue);
		}

		public override IRenderable GetRenderable()
		{
			return batchQuads_;
		}
	}
}
