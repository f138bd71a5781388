// Stand-in for XNA 3.1's GraphicsResource, Texture, Texture2D, RenderTarget2D and DepthStencilBuffer: headless,
// no pixels are held. A Texture2D knows its size and its Name (the asset name ContentManager loaded it as, read from
// the PNG header there); RenderTarget2D.GetTexture returns a texture of the target's size.
namespace Microsoft.Xna.Framework.Graphics
{
	public abstract class GraphicsResource : System.IDisposable
	{
		public string Name { get; set; }
		public void Dispose() { }
	}

	public abstract class Texture : GraphicsResource { }

	public class Texture2D : Texture
	{
		public Texture2D(GraphicsDevice graphicsDevice, int width, int height) { Width = width; Height = height; }
		internal Texture2D(string name, int width, int height) { Name = name; Width = width; Height = height; }

		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class RenderTarget2D : GraphicsResource
	{
		readonly Texture2D texture;

		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
			MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
		{
			Width = width; Height = height;
			texture = new Texture2D(graphicsDevice, width, height);
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public Texture2D GetTexture() { return texture; }
	}

	public class DepthStencilBuffer : GraphicsResource
	{
		public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format,
			MultiSampleType multiSampleType, int multiSampleQuality)
		{
			Width = width; Height = height; Format = format;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public DepthFormat Format { get; private set; }
	}

	public enum SurfaceFormat { Color, Bgr32, Alpha8, Single, HalfVector4, Vector4 }
	public enum DepthFormat { Depth16, Depth24, Depth24Stencil8, Depth32 }
	public enum MultiSampleType { None, NonMaskable, TwoSamples, FourSamples }
	public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }
}
