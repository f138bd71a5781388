// Stand-in for XNA 3.1's SpriteBatch and SpriteFont: headless. Begin/End pair as in XNA; End hands the batch's
// sprites and strings to the device's frame record: `sprite ASSET X Y W H` (the destination rectangle; rotation is
// not applied) and `text "TEXT" X Y` (the top-left position; newlines, quotes and backslashes escaped C-style).
// SpriteFont has no glyphs: from the font description's Size (points) and Spacing, each character advances
// Size * 0.6 + Spacing pixels (an average glyph of 0.45 em, at 96 dpi an em being Size * 4/3 pixels) and
// LineSpacing is Size * 4/3 rounded up; MeasureString gives the longest line's advance by the line count times
// LineSpacing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
	public class SpriteBatch : GraphicsResource
	{
		readonly List<string> batch = new List<string>();
		bool begun;

		public SpriteBatch(GraphicsDevice graphicsDevice)
		{
			if (graphicsDevice == null) throw new ArgumentNullException("graphicsDevice");
			GraphicsDevice = graphicsDevice;
		}

		public GraphicsDevice GraphicsDevice { get; private set; }

		public void Begin(SpriteBlendMode blendMode) { Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None); }
		/// <summary>
		/// blendMode, sortMode and stateMode are ignored here: nothing is recorded before End, and
		/// entries keep call order. In XNA, Immediate mode draws at once and the other modes sort
		/// by texture or depth.
		/// </summary>
		public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
		{
			if (begun) throw new InvalidOperationException("End must be called before Begin can be called again.");
			begun = true;
		}

		public void End()
		{
			if (!begun) throw new InvalidOperationException("Begin must be called before End can be called.");
			GraphicsDevice.drawn.AddRange(batch);
			batch.Clear();
			begun = false;
		}

		public void Draw(Texture2D texture, Vector2 position, Color color) { Draw(texture, position, null, color); }
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
		{
			Draw(texture, position, sourceRectangle, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
		}
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			Draw(texture, position, sourceRectangle, color, rotation, origin, new Vector2(scale, scale), effects, layerDepth);
		}
		/// <summary>
		/// color, effects and layerDepth leave no trace in the record, and rotation does not change
		/// the recorded size or position.
		/// </summary>
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
		{
			float w = (sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width) * scale.X;
			float h = (sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height) * scale.Y;
			Sprite(texture, position.X - origin.X * scale.X, position.Y - origin.Y * scale.Y, w, h);
		}
		public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { Draw(texture, destinationRectangle, null, color); }
		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
		{
			Draw(texture, destinationRectangle, sourceRectangle, color, 0, Vector2.Zero, SpriteEffects.None, 0);
		}
		/// <summary>
		/// origin is ignored as well as rotation, so the record is always the destination rectangle
		/// exactly as passed in.
		/// </summary>
		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
		{
			Rectangle d = destinationRectangle;
			Sprite(texture, d.X, d.Y, d.Width, d.Height);
		}

		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
		{
			DrawString(spriteFont, text, position, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
		}
		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			DrawString(spriteFont, text, position, color, rotation, origin, new Vector2(scale, scale), effects, layerDepth);
		}
		/// <summary>
		/// Any character is accepted here, where XNA throws ArgumentException for one the font
		/// cannot draw. scale only shifts the origin offset, since the record holds no size.
		/// </summary>
		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
		{
			if (spriteFont == null) throw new ArgumentNullException("spriteFont");
			if (text == null) throw new ArgumentNullException("text");
			Check();
			StringBuilder quoted = new StringBuilder("text \"");
			foreach (char c in text)
				quoted.Append(c == '\n' ? "\\n" : c == '\r' ? "\\r" : c == '"' ? "\\\"" : c == '\\' ? "\\\\" : c.ToString());
			batch.Add(quoted.Append("\" ").Append(Round(position.X - origin.X * scale.X)).Append(' ').Append(Round(position.Y - origin.Y * scale.Y)).ToString());
		}

		void Sprite(Texture2D texture, float x, float y, float w, float h)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			Check();
			batch.Add("sprite " + (texture.Name ?? "(unnamed)") + " " + Round(x) + " " + Round(y) + " " + Round(w) + " " + Round(h));
		}

		void Check() { if (!begun) throw new InvalidOperationException("Begin must be called successfully before a Draw can be called."); }
		static string Round(float value) { return ((int)Math.Round(value)).ToString(CultureInfo.InvariantCulture); }
	}

	public class SpriteFont
	{
		readonly float size;

		internal SpriteFont(float size, float spacing)
		{
			this.size = size;
			Spacing = spacing;
			LineSpacing = (int)Math.Ceiling(size * 4 / 3);
		}

		public int LineSpacing { get; set; }
		public float Spacing { get; set; }

		public Vector2 MeasureString(string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			if (text.Length == 0) return Vector2.Zero;
			string[] lines = text.Replace("\r", "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * (size * 0.6f + Spacing), lines.Length * LineSpacing);
		}
	}

	public enum SpriteBlendMode { None, AlphaBlend, Additive }
	public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
	public enum SaveStateMode { None, SaveState }
	[Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
}
