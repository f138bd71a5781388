/*
 * Holds the view and projection matrices, both starting as identity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public class Camera
    {
        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;
    }
}
