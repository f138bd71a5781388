/*
 * Groups overlay elements into one drawable that sorts them by ZOrder and draws the visible ones
 * in a single sprite batch. Its renderable is a BatchedOverlays object, which is the shared
 * instance unless another is given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MIRELIX
{
    public class Overlay : GraphicsObject
    {
        private BatchedOverlays batchedOverlays_;
        private List<OverlayElement> children_ = new List<OverlayElement>();

        public Overlay()
        {
            batchedOverlays_ = BatchedOverlays.Instance;
        }

        public Overlay(BatchedOverlays batchOverlays)
        {
            batchedOverlays_ = batchOverlays;
        }

        public void AddOverlayElement(OverlayElement element)
        {
            children_.Add(element);
            element.Parent = this;    // Not really needed, but becomes useful once I get to depth buffer sorting
        }

        public void RemoveOverlayElement(OverlayElement element)
        {
            children_.Remove(element);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Sorting on every draw lets ZOrder change between frames; lower values draw first, so
            // an element with ZOrder 10 covers one with 7.
            children_.Sort(SortByZOrder);
            SpriteBlendMode blendMode = SpriteBlendMode.AlphaBlend;
            // Deferred mode keeps the draw order, so overlapping elements stack by ZOrder.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            foreach (OverlayElement element in children_)
            {
                // Elements may change blendMode through the ref argument, and later elements
                // receive the changed value.
                if (element.Visible) element.Draw(spriteBatch, ref blendMode);
            }
            spriteBatch.End();
        }

        private int SortByZOrder(OverlayElement lhs, OverlayElement rhs)
        {
            return lhs.ZOrder - rhs.ZOrder;
        }

        /// <summary>
        /// Returns the batch object, not this overlay.
        /// </summary>
        public override IRenderable GetRenderable()
        {
            return batchedOverlays_;
        }
    }
}
