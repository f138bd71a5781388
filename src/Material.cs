using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
	/// <summary>
	/// An effect loaded from content, with the camera and world matrices it takes. Materials made
	/// from the same asset share one Effect, since the content manager loads it once.
	/// </summary>
	public class Material
	{
		public Effect Effect;
		public AutoShaderParameters AutoShaderParameters;

		public Material(ContentManager content, string effectAssetName)
		{
			Effect = content.Load<Effect>(effectAssetName);
			AutoShaderParameters = new AutoShaderParameters(Effect);
		}
	}
}
