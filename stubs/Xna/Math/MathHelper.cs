// Stand-in for XNA 3.1's Microsoft.Xna.Framework.MathHelper: the constants and helpers the game calls.
namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// XNA's PiOver4, ToDegrees, SmoothStep and others have no member here.
	/// </summary>
	public static class MathHelper
	{
		public const float Pi = (float)System.Math.PI;
		public const float PiOver2 = (float)(System.Math.PI / 2);
		public const float TwoPi = (float)(System.Math.PI * 2);

		public static float ToRadians(float degrees) { return degrees * (Pi / 180f); }
		public static float Clamp(float value, float min, float max) { return value > max ? max : value < min ? min : value; }
		public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
	}
}
