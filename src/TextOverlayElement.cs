using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// A line or block of text on screen, drawn with a sprite font. Like other overlay elements,
    /// X and Y are fractions of the screen measured from the top-left.
    /// </summary>
    public class TextOverlayElement : OverlayElement
    {
        /// <summary>
        /// The text shown; lines are separated by "\n".
        /// </summary>
        public String Text;

        /// <summary>
        /// Size of the text relative to the font's own size.
        /// </summary>
        public float Scale = 1.0f;

        private SpriteFont font_;

        /// <summary>
        /// Create a text element showing caption in the given font
        /// </summary>
        public TextOverlayElement(SpriteFont font, String caption)
        {
            font_ = font;
            Text = caption;
            // Text must be alpha blended, or each glyph's box shows.
            BlendMode = SpriteBlendMode.AlphaBlend;
        }

        /// <summary>
        /// The size of the text at the current Scale, in pixels.
        /// </summary>
        public Vector2 Area
        {
            get { return font_.MeasureString(Text) * Scale; }
        }

        /// <summary>
        /// Places the text at the screen point of worldpos, less offsetx and offsety pixels; an
        /// offsetx of half the text's width centres it on the point.
        /// </summary>
        public void SetScreenPositionsFromWorldPixelOffsets(Vector3 worldpos, float offsetx, float offsety)
        {
            Vector2 screenpos = MIRELIX.Tanarec.Instance.WorldToScreen(worldpos);
            X = screenpos.X - offsetx / Global.ScreenWidth;
            Y = screenpos.Y - offsety / Global.ScreenHeight;
        }

        /// <summary>
        /// Draw the text
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, ref SpriteBlendMode currentBlendMode)
        {
            // The same batch restart as OverlayElement.Draw, when the blend mode differs.
            if (currentBlendMode != BlendMode)
            {
                currentBlendMode = BlendMode;
                spriteBatch.End();
                spriteBatch.Begin(currentBlendMode, SpriteSortMode.Texture, SaveStateMode.None);
            }

            Vector2 position = new Vector2(X * Global.ScreenWidth, Y * Global.ScreenHeight);
            spriteBatch.DrawString(font_, Text, position, Colour, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
        }
    }
}
