using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using MIRELIX;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MIRELIX.Tests
{
	/// <summary>
	/// Runs the game as Program.Main does, on its own thread, on typed commands with realtime off.
	/// The engine's singletons live for the whole test run, so one game serves every test: Send
	/// hands it commands and returns once it waits for the next line, with what it printed.
	/// </summary>
	public sealed class GameDriver : TextReader
	{
		static GameDriver game;
		readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		readonly ManualResetEventSlim idle = new ManualResetEventSlim(false);
		readonly StringBuilder output = new StringBuilder();

		public static GameDriver Game
		{
			get
			{
				if (game == null)
				{
					game = new GameDriver();
					game.Start();
				}
				return game;
			}
		}

		void Start()
		{
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			Console.SetIn(this);
			Console.SetOut(new OutputWriter(output));
			Thread thread = new Thread(() => typeof(EVTARO_Game).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
			thread.IsBackground = true;
			thread.Start();
			Send("realtime off");
		}

		public override string ReadLine()
		{
			// Under the lock Send fills the queue in, so a queue emptied halfway is not taken for idle.
			lock (lines)
				if (lines.Count == 0)
					idle.Set();
			return lines.Take();
		}

		/// <summary>
		/// Carries out the commands, then `screen`, and returns all the game printed meanwhile.
		/// </summary>
		public string Send(params string[] commands)
		{
			idle.Reset();
			lock (lines)
			{
				foreach (string command in commands)
					foreach (string line in command.Split('\n'))
						lines.Add(line);
				lines.Add("screen");
			}
			if (!idle.Wait(TimeSpan.FromMinutes(5)))
				throw new TimeoutException("the game did not finish: " + string.Join("; ", commands));
			lock (output)
			{
				string printed = output.ToString();
				output.Clear();
				return printed;
			}
		}

		/// <summary>
		/// A press and release of the left button at pixel x, y.
		/// </summary>
		public static string Click(int x, int y, string button = "left")
		{
			return "mouse " + x + " " + y + "\nwait 1\nbutton " + button + " down\nwait 1\nbutton " + button + " up\nwait 2";
		}

		/// <summary>
		/// The pixel at which a world point shows with the current camera.
		/// </summary>
		public static string MouseAt(Microsoft.Xna.Framework.Vector3 world)
		{
			Microsoft.Xna.Framework.Vector2 screen = Tanarec.Instance.WorldToScreen(world);
			return "mouse " + (int)Math.Round(screen.X * Global.ScreenWidth) + " " + (int)Math.Round(screen.Y * Global.ScreenHeight);
		}

		/// <summary>
		/// From wherever the game is, a new skirmish: the in-game menu's Quit, the results screen's
		/// button, then startskirmish on the main menu.
		/// </summary>
		public BattleGameState NewSkirmish()
		{
			if (Tanarec.Instance.CurrentGameState is BattleGameState)
				Send("key Escape down\nwait 1\nkey Escape up\nwait 2", Click(512, 476), "wait 2");
			if (Tanarec.Instance.CurrentGameState is SkirmishMenuGameState && JalvazoUIManager.Instance.ButtonList.Count == 1)
				Send(Click(512, 670), "wait 2");
			Send(Click(512, 378), "wait 2");
			return (BattleGameState)Tanarec.Instance.CurrentGameState;
		}

		sealed class OutputWriter : TextWriter
		{
			readonly StringBuilder output;
			public OutputWriter(StringBuilder output) { this.output = output; }
			public override Encoding Encoding { get { return Encoding.UTF8; } }
			public override void Write(char value) { lock (output) output.Append(value); }
			public override void Write(string value) { lock (output) output.Append(value); }
		}
	}

	/// <summary>
	/// The game started as the README does, as a process of its own, for what one process's game
	/// cannot show: its exit, and a second game on this machine.
	/// </summary>
	public sealed class GameProcess : IDisposable
	{
		public readonly Process Process;

		public GameProcess()
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "MIRELIX.dll");
			info.WorkingDirectory = AppContext.BaseDirectory;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.UseShellExecute = false;
			Process = Process.Start(info);
			Process.ErrorDataReceived += (sender, e) => { };
			Process.BeginErrorReadLine();
			Send("realtime off");
		}

		/// <summary>
		/// Carries out the commands, then `screen`, and returns what the game printed up to the end of
		/// that screen.
		/// </summary>
		public string Send(params string[] commands)
		{
			foreach (string command in commands)
				Process.StandardInput.WriteLine(command);
			Process.StandardInput.WriteLine("screen");
			Process.StandardInput.Flush();
			StringBuilder printed = new StringBuilder();
			string line;
			while ((line = Process.StandardOutput.ReadLine()) != null)
			{
				printed.AppendLine(line);
				if (line.StartsWith("triangles "))
					break;
			}
			return printed.ToString();
		}

		public void Dispose()
		{
			if (!Process.HasExited)
			{
				Process.StandardInput.Close();
				if (!Process.WaitForExit(20000))
					Process.Kill();
			}
			Process.Dispose();
		}
	}
}
