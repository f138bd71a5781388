// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Game, GameComponent, GameComponentCollection and GameServiceContainer:
// headless. No window opens; Run drives the frames from typed commands read on standard input (see Host.cs):
// Initialize (whose base initializes the components and calls LoadContent), then for each `wait N` N frames of
// Update and Draw with 1/60 s of game time each, paced to real time unless `realtime off`. Exit ends Run after the
// current frame, and the end of input ends it as closing the window would; then Run calls UnloadContent.
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	public class Game : IDisposable
	{
		internal GraphicsDeviceManager graphicsManager;
		internal bool initialized;
		bool exiting;

		public Game()
		{
			Services = new GameServiceContainer();
			Components = new GameComponentCollection(this);
			Content = new ContentManager(Services);
			IsFixedTimeStep = true;
		}

		public GameServiceContainer Services { get; private set; }
		public GameComponentCollection Components { get; private set; }
		public ContentManager Content { get; set; }
		public GraphicsDevice GraphicsDevice { get { return graphicsManager == null ? null : graphicsManager.GraphicsDevice; } }
		public bool IsFixedTimeStep { get; set; }

		public void Run()
		{
			if (graphicsManager == null) throw new InvalidOperationException("No Graphics Device Service");
			graphicsManager.CreateDevice();
			Host.Reset();
			exiting = false;
			Initialize();
			TimeSpan step = TimeSpan.FromTicks(166667), gameTotal = TimeSpan.Zero, lastReal = TimeSpan.Zero;
			Stopwatch clock = Stopwatch.StartNew();
			string line;
			while (!exiting && (line = Console.In.ReadLine()) != null)
			{
				int frames = Host.Command(line, GraphicsDevice);
				TimeSpan due = clock.Elapsed;
				for (int i = 0; i < frames && !exiting; i++)
				{
					gameTotal += step;
					TimeSpan real = clock.Elapsed;
					GameTime gameTime = new GameTime(real, real - lastReal, gameTotal, step);
					lastReal = real;
					Update(gameTime);
					GraphicsDevice.BeginFrame();
					Draw(gameTime);
					GraphicsDevice.EndFrame();
					due += step;
					if (Host.RealTime && clock.Elapsed < due) Thread.Sleep(due - clock.Elapsed);
				}
			}
			UnloadContent();
		}

		public void Exit() { exiting = true; }

		protected virtual void Initialize()
		{
			initialized = true;
			foreach (IGameComponent component in Components) component.Initialize();
			LoadContent();
		}

		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }

		protected virtual void Update(GameTime gameTime)
		{
			foreach (IGameComponent component in Components)
			{
				GameComponent c = component as GameComponent;
				if (c != null && c.Enabled) c.Update(gameTime);
			}
		}

		protected virtual void Draw(GameTime gameTime) { }

		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { if (disposing && Content != null) Content.Unload(); }
	}

	public interface IGameComponent
	{
		void Initialize();
	}

	public class GameComponent : IGameComponent
	{
		public GameComponent(Game game) { Game = game; Enabled = true; }
		public Game Game { get; private set; }
		public bool Enabled { get; set; }
		public virtual void Initialize() { }
		public virtual void Update(GameTime gameTime) { }
	}

	/// Components added after the game has initialized are initialized when added, as in XNA.
	public sealed class GameComponentCollection : Collection<IGameComponent>
	{
		readonly Game game;
		internal GameComponentCollection(Game game) { this.game = game; }

		protected override void InsertItem(int index, IGameComponent item)
		{
			base.InsertItem(index, item);
			if (game.initialized) item.Initialize();
		}
	}

	public class GameServiceContainer : IServiceProvider
	{
		readonly System.Collections.Generic.Dictionary<Type, object> services = new System.Collections.Generic.Dictionary<Type, object>();
		public void AddService(Type type, object provider) { services.Add(type, provider); }
		public object GetService(Type type) { object s; return services.TryGetValue(type, out s) ? s : null; }
	}
}
