using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
	/// <summary>
	/// The standard matrices of an effect, filled in by GraphicsSystem.PopulateAutoShaderParameters.
	/// Each setter writes the effect parameter of the same name; a matrix the effect does not
	/// declare is skipped.
	/// </summary>
	public class AutoShaderParameters
	{
		private EffectParameter world_;
		private EffectParameter view_;
		private EffectParameter projection_;
		private EffectParameter viewProjection_;
		private EffectParameter worldViewProjection_;

		public AutoShaderParameters(Effect effect)
		{
			world_ = effect.Parameters["World"];
			view_ = effect.Parameters["View"];
			projection_ = effect.Parameters["Projection"];
			viewProjection_ = effect.Parameters["ViewProjection"];
			worldViewProjection_ = effect.Parameters["WorldViewProjection"];
		}

		public Matrix World
		{
			set { if (world_ != null) world_.SetValue(value); }
		}

		public Matrix View
		{
			set { if (view_ != null) view_.SetValue(value); }
		}

		public Matrix Projection
		{
			set { if (projection_ != null) projection_.SetValue(value); }
		}

		public Matrix ViewProjection
		{
			set { if (viewProjection_ != null) viewProjection_.SetValue(value); }
		}

		public Matrix WorldViewProjection
		{
			set { if (worldViewProjection_ != null) worldViewProjection_.SetValue(value); }
		}
	}
}
