using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    /// <summary>
    /// The renderable shared by overlays: GraphicsSystem hands it the visible overlays of a queue
    /// and it draws them, each in its own sprite batch pass, in the order they were added.
    /// </summary>
    public class BatchedOverlays : IRenderable
    {
        public static BatchedOverlays Instance = new BatchedOverlays();

        private List<Overlay> overlays_ = new List<Overlay>();
        /// <summary>
        /// Made at the first Draw, once a graphics device exists.
        /// </summary>
        private SpriteBatch spriteBatch_ = null;

        public void AddToBatch(GraphicsObject renderable)
        {
            overlays_.Add((Overlay)renderable);
        }

        public void Draw(GraphicsDevice graphics, Camera camera)
        {
            if (spriteBatch_ == null)
            {
                spriteBatch_ = new SpriteBatch(graphics);
            }

            foreach (Overlay overlay in overlays_)
            {
                overlay.Draw(spriteBatch_);
            }
            overlays_.Clear();
        }
    }
}
