/*
 * Selects one of three quad kinds: two billboard modes and an up-oriented mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public enum QuadTypeEnum
    {
        Billboard,
        BillboardOrientedSelf,
        OrientedUp,
    }
}
