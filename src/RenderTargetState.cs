/*
 * Pairs a name with a render target and a depth-stencil buffer. The name-only constructor leaves
 * both null, and the other constructor sets only the target.
 */
#region C#/XNA  Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MIRELIX
{
	public class RenderTargetState
	{
		public string Name = null;
		public RenderTarget2D RenderTarget = null;
        public DepthStencilBuffer DepthStencilBuffer = null;

		public RenderTargetState(string name)
		{
			Name = name;
		}
		
		public RenderTargetState(string name, RenderTarget2D renderTarget)
		{
			Name = name;
			RenderTarget = renderTarget;
		}
	}
}
