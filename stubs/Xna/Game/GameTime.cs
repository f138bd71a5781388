// Stand-in for XNA 3.1's GameTime, GraphicsDeviceManager and PlayerIndex: headless. The manager's preferred back
// buffer size (800 x 600 unless set) sizes the device, and so its Viewport, when Game.Run creates it.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	public class GameTime
	{
		public GameTime() { }

		public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
		{
			TotalRealTime = totalRealTime; ElapsedRealTime = elapsedRealTime;
			TotalGameTime = totalGameTime; ElapsedGameTime = elapsedGameTime;
		}

		public TimeSpan TotalRealTime { get; private set; }
		public TimeSpan ElapsedRealTime { get; private set; }
		public TimeSpan TotalGameTime { get; private set; }
		public TimeSpan ElapsedGameTime { get; private set; }
	}

	public class GraphicsDeviceManager
	{
		public GraphicsDeviceManager(Game game)
		{
			if (game == null) throw new ArgumentNullException("game");
			game.graphicsManager = this;
			PreferredBackBufferWidth = 800;
			PreferredBackBufferHeight = 600;
		}

		public int PreferredBackBufferWidth { get; set; }
		public int PreferredBackBufferHeight { get; set; }
		public GraphicsDevice GraphicsDevice { get; private set; }

		internal void CreateDevice() { GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight); }
	}

	public enum PlayerIndex { One, Two, Three, Four }
}
