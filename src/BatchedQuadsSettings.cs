/*
 * Holds the configuration for a batch of quads: the effect and texture files, the quad size, type,
 * count, render queue, whether UVs update, and an offset.
 */
using System;
using Microsoft.Xna.Framework;


namespace MIRELIX
{
    public class BatchedQuadsSettings
    {
        public String Name = null;
        public String EffectFileName = null;
        public String TextureFileName = null;

        public float Width = 1.0f;
        public float Height = 1.0f;

        public String QuadType = "Billboard";

        public int Count = 1;
        public int RenderQueue = -1;

        public bool UpdateUV = false;

        public Vector2 Offset = Vector2.Zero;
    }
}
