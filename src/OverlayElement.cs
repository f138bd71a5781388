using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// A 2D element appearing on screen, similar to a sprite.  Used to create HUDs and other
    /// 2D data displays on top of the 3D scene.
    /// </summary>
    public class OverlayElement
    {
        /// <summary>
        /// The matching texture
        /// </summary>
        public Texture2D Texture;

        /// <summary>
        /// Where are we?  Origin is top-left.
        /// </summary>
        public float X;

        /// <summary>
        /// Where are we (Y-axis)
        /// </summary>
        public float Y;

        /// <summary>
        /// Show the Overlay
        /// </summary>
        public void Show()
        {
            Visible = true;
        }

        /// <summary>
        /// Hide the Overlay
        /// </summary>
        public void Hide()
        {
            Visible = false;
        }

        /// <summary>
        /// Width
        /// </summary>
        public float Width
        {
            // width_ is stored in pixels and exposed as a fraction of the screen. With ScreenWidth
            // 1280, setting 0.25 stores 320. If the screen width changes later, the fraction read
            // back changes too.
            get { return width_ / Global.ScreenWidth; }
            set { width_ = (value) * Global.ScreenWidth; }
        }

        /// <summary>
        /// Height
        /// </summary>
        public float Height
        {
            get
            {
                // Like Width, height_ is kept in pixels. Its default of 0 draws nothing tall until
                // Height is set.
                return height_ / Global.ScreenHeight;
            }
            set
            {
                height_ = value * Global.ScreenHeight;
            }
        }

        /// <summary>
        /// Parent Overlay that we belong to
        /// </summary>
        public Overlay Parent = null;

        /// <summary>
        /// Do we appear?
        /// </summary>
        public bool Visible = true;

        /// <summary>
        /// Z-order
        /// </summary>
        public int ZOrder = 0;

        /// <summary>
        /// Protected width
        /// </summary>
        protected float width_ = 1f;

        /// <summary>
        /// Protected height
        /// </summary>
        protected float height_ = 0f;

        /// <summary>
        /// Blend Mode.  No, not that kind of blending!
        /// </summary>
        public SpriteBlendMode BlendMode = SpriteBlendMode.None;

        /// <summary>
        /// If true, use the original size of the texture.
        /// </summary>
        public bool UseOriginalSize = false;

        /// <summary>
        /// Set the colour for this overlay
        /// </summary>
        public Color Colour = Color.White;

        /// <summary>
        /// Create a new Overlay
        /// </summary>
        public OverlayElement()
        {
        }

        /// <summary>
        /// Create an overlay with a texture already associated
        /// </summary>
        /// <param name="texture"></param>
        public OverlayElement(Texture2D texture)
        {
            Texture = texture;
        }

        /// <summary>
        /// Draw the overlay
        /// </summary>
        /// <param name="spriteBatch"></param>
        public virtual void Draw(SpriteBatch spriteBatch, ref SpriteBlendMode currentBlendMode)
        {
            if (Texture != null)
            {
                // A SpriteBatch keeps one blend mode per Begin/End pair, so a different mode ends
                // the batch and begins a new one. The mode is passed by ref so later elements see
                // the current mode and restart only when it differs. spriteBatch must already be
                // between Begin and End.
                if (currentBlendMode != BlendMode)
                {
                    currentBlendMode = BlendMode;
                    spriteBatch.End();
                    // Deferred, as in Overlay.Draw, keeps the order of Draw calls, which is the
                    // ZOrder.
                    spriteBatch.Begin(currentBlendMode, SpriteSortMode.Deferred, SaveStateMode.None);
                }

                if (UseOriginalSize == false)
                {
                    // X and Y are fractions of the screen measured from the top-left. With a
                    // screen 1280 wide, X 0.5 gives pixel 640.
                    float pixelX = X * Global.ScreenWidth;
                    float pixelY = Y * Global.ScreenHeight;
                    // The texture is stretched to the stored pixel size, rounded to whole pixels.
                    spriteBatch.Draw(Texture, new Rectangle((int)Math.Round(pixelX), (int)Math.Round(pixelY), (int)Math.Round(width_), (int)Math.Round(height_)), Colour);

                }
                else
                {
                    float pixelX = X * Global.ScreenWidth;
                    float pixelY = Y * Global.ScreenHeight;
                    // The texture is drawn at its own pixel size, and width_ and height_ are
                    // ignored.
                    spriteBatch.Draw(Texture, new Vector2(pixelX, pixelY), Colour);
                }
            }
        }

        /// <summary>
        /// Set the texture.
        /// </summary>
        /// <param name="materialPath">Path to the texture.</param>
        public void SetTexture(String materialPath)
        {
            // materialPath is a content asset name, and ContentManager returns the same loaded
            // instance for repeated names.
            Texture = MIRELIX.Tanarec.Instance.Content.Load<Texture2D>(materialPath);
        }

        /// <summary>
        /// Set the screen position per viewport.
        /// </summary>
        /// <param name="percentagex">Screen position, by different percentage, X dimension</param>
        /// <param name="percentagey">Screen position, by different percentage, Y dimension</param>
        public void SetScreenPosition(float percentagex, float percentagey)
        {
            for (int viewport = 0; viewport < Global.PlayerControllerCount; viewport++)
            {
                // These are fractions of the screen as used by Draw, so 0.5f puts the top-left
                // corner at the middle.
                X = percentagex;
                Y = percentagey;
            }
        }

        public void SetScreenPositionsFromWorld(Vector3 worldpos, float offsetx, float offsety)
        {
            for (int viewport = 0; viewport < Global.PlayerControllerCount; viewport++)
            {
                Vector2 screenpos = MIRELIX.Tanarec.Instance.WorldToScreen(worldpos);
                // Offsets are added in the same units as X and Y.
                X = screenpos.X + offsetx;
                Y = screenpos.Y + offsety;
            }
        }


        /// <summary>
        /// Get the original pixel height of the texture.
        /// </summary>
        /// <returns></returns>
        public float GetPixelHeight()
        {
            // Texture must be set first, or this throws NullReferenceException.
            return Texture.Height;
        }

        /// <summary>
        /// Get the original pixel width of the texture.
        /// </summary>
        /// <returns></returns>
        public float GetPixelWidth()
        {
            return Texture.Width;
        }
    }
}
