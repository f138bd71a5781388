/*
 * Contract for collecting graphics objects into a batch and drawing them with a camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public interface IRenderable
    {
        void AddToBatch(GraphicsObject renderable);
        void Draw(GraphicsDevice graphics, Camera camera);
    }
}
