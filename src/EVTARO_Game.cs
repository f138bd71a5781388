using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
	/// <summary>
	/// The game host. It creates the engine, joins it to the framework's loop, and passes every
	/// keyboard, mouse and gamepad event on to the current game state.
	/// </summary>
	public class EVTARO_Game : Game, IKeyboardListener, IMouseListener, IGamePadListener
	{
		/// <summary>
		/// Read once at start: when set, the fog object is created and enemy squads can be hidden.
		/// </summary>
		public static bool FogOfWarActive = true;
		/// <summary>
		/// Set by the exitgame button; the next Update ends the game.
		/// </summary>
		public static bool exitgame = false;

		/// <summary>
		/// Queue holding the quads that draw the fog of war; it is drawn by DrawFog only.
		/// </summary>
		private const int FogOfWarRenderQueue = 38;

		private GraphicsDeviceManager graphics_;
		private FOWGraphicsObject fogOfWar_ = null;

		public EVTARO_Game()
		{
			graphics_ = new GraphicsDeviceManager(this);
			graphics_.PreferredBackBufferWidth = Global.ScreenWidth;
			graphics_.PreferredBackBufferHeight = Global.ScreenHeight;
			Content.RootDirectory = "Content";
			Global.Game = this;
		}

		/// <summary>
		/// Builds the engine in order: settings, graphics system, viewport, player controllers,
		/// Tanarec, network, input, then the fog of war.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			Global.GraphicsDevice = GraphicsDevice;
			SettingsReader.Instance.LoadSettingsFile();
			// Also hands the content manager to Tanarec.
			GraphicsSystem.InitGraphicsSystem(Content, GraphicsDevice);

			Viewport viewport = GraphicsDevice.Viewport;
			Tanarec.Instance.mViewport = viewport;
			Tanarec.Instance.WindowLeft = viewport.X;
			Tanarec.Instance.WindowTop = viewport.Y;
			Tanarec.Instance.WindowWidth = viewport.Width;
			Tanarec.Instance.WindowHeight = viewport.Height;

			// InitTanarec calls Init on each controller, so they must exist first.
			for (int i = 0; i < Global.PlayerController.Length; i++)
			{
				Global.PlayerController[i] = new PlayerControllerClass();
			}
			Tanarec.Instance.InitTanarec();
			Tanarec.Instance.NetworkInit();

			InputSystem.Instance.KeyBoardListener = this;
			InputSystem.Instance.MouseListener = this;
			InputSystem.Instance.GamePadListener = this;

			if (FogOfWarActive)
			{
				fogOfWar_ = new FOWGraphicsObject(Content, "FogOfWar", Color.Black, true);
				// The fog quads are drawn into the fog target by DrawFog, not into the frame.
				GraphicsSystem.Instance.DefaultRenderQueueDrawSequence.Remove(FogOfWarRenderQueue);
			}
		}

		protected override void UnloadContent()
		{
			Tanarec.Instance.TerminateTanarec();
			Tanarec.Instance.MultiTouchInput.terminate();
		}

		protected override void Update(GameTime gameTime)
		{
			InputSystem.Instance.UpdateInputs();
			Tanarec.Instance.FastUpdate(gameTime);

			if (exitgame)
			{
				Exit();
			}

			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);

			// The fog target is refreshed first so the fog object draws this frame's fog.
			if (fogOfWar_ != null)
			{
				fogOfWar_.DrawFog(GraphicsDevice);
			}
			GraphicsSystem.Instance.Draw(GraphicsDevice, Tanarec.Instance.mCamera, gameTime);

			base.Draw(gameTime);
		}

		#region IKeyboardListener Members

		public bool KeyPressed(Keys key)
		{
			Tanarec.Instance.CurrentGameState.KeyPressed(key);
			return true;
		}

		public bool KeyReleased(Keys key)
		{
			Tanarec.Instance.CurrentGameState.KeyReleased(key);
			return true;
		}

		#endregion

		#region IMouseListener Members

		public bool MousePressed(MouseButton button, MouseInputsArguments args)
		{
			BaseGameState state = Tanarec.Instance.CurrentGameState;
			switch (button)
			{
				case MouseButton.Left:
					Tanarec.Instance.LMouseState = true;
					state.LButtonDown();
					break;
				case MouseButton.Right:
					Tanarec.Instance.RMouseState = true;
					state.RButtonDown();
					break;
				case MouseButton.Middle:
					Tanarec.Instance.MMouseState = true;
					state.MButtonDown();
					break;
			}
			return true;
		}

		public bool MouseReleased(MouseButton button, MouseInputsArguments args)
		{
			BaseGameState state = Tanarec.Instance.CurrentGameState;
			switch (button)
			{
				case MouseButton.Left:
					Tanarec.Instance.LMouseState = false;
					state.LButtonUp();
					break;
				case MouseButton.Right:
					Tanarec.Instance.RMouseState = false;
					state.RButtonUp();
					break;
				case MouseButton.Middle:
					Tanarec.Instance.MMouseState = false;
					state.MButtonUp();
					break;
			}
			return true;
		}

		/// <summary>
		/// The pointer is kept as a fraction of the screen, 0 to 1 across and down.
		/// </summary>
		public void MouseMoved(MouseInputsArguments args)
		{
			Tanarec.Instance.MousePos = new Vector2((float)args.X / Global.ScreenWidth, (float)args.Y / Global.ScreenHeight);
		}

		public void MouseScrolled(MouseInputsArguments args)
		{
			// Tanarec reads the wheel itself in UpdateCameraMapControls.
		}

		#endregion

		#region IGamePadListener Members

		public bool ButtonPressed(Buttons button, PlayerIndex playerIndex)
		{
			Tanarec.Instance.CurrentGameState.ButtonPressed(button);
			return true;
		}

		public bool ButtonReleased(Buttons button, PlayerIndex playerIndex)
		{
			Tanarec.Instance.CurrentGameState.ButtonReleased(button);
			return true;
		}

		#endregion
	}
}
