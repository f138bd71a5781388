using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Xunit;

namespace MIRELIX.Tests
{
	/// <summary>
	/// Jobs 1, 2, 3, 15 and 16: the main menu, its navigation, the exit, the in-game menu and the
	/// end of a battle; then JalvazoUIManager's screens and World's victory and defeat counts.
	/// </summary>
	[Collection("Game")]
	public class MenuTests
	{
		static GameDriver G { get { return GameDriver.Game; } }
		const string StartMarker = "sprite UI/InGame/buttonok3 620 353 ", ExitMarker = "sprite UI/InGame/buttonok3 620 468 ";

		static string Key(string k) { return "key " + k + " down\nwait 1\nkey " + k + " up\nwait 2"; }
		static string Pad(string b) { return "pad " + b + " down\nwait 1\npad " + b + " up\nwait 2"; }
		static string Quit() { return Key("Escape") + "\n" + GameDriver.Click(512, 476) + "\nwait 2"; }
		static int Count(string screen, string line) { return screen.Split('\n').Count(l => l.StartsWith(line)); }

		/// <summary>From anywhere, the main menu reached as a player does: a battle, Quit, the results button.</summary>
		static string ToMainMenu()
		{
			G.NewSkirmish();
			return G.Send(Quit(), GameDriver.Click(512, 670), "mouse 100 100\nwait 2");
		}

		/// <summary>
		/// Seven blue forts, with the computer idle and its squads halted: those that blue squads took at
		/// the start, then new ones on the free sites farthest from the red start.
		/// </summary>
		static List<BaseSite> SevenForts()
		{
			World w = World.Instance;
			w.enemyplayer.Active = false;
			foreach (Squad q in w.SquadListByCombatSide[1].Where(q => q.Movement != null))
			{
				q.Movement.WaypointList.Clear();
				q.Movement.Destination = q.Position;
			}
			List<BaseSite> sites = w.BaseSiteList.Where(b => b.OccupyingBase == null || b.OccupyingBase.CombatSide == 0).OrderBy(b => b.OccupyingBase == null)
				.ThenByDescending(b => Vector3.Distance(b.Position, new Vector3(0, 0, -150))).Take(7).ToList();
			foreach (BaseSite site in sites.Where(b => b.OccupyingBase == null))
				site.OccupyingBase = (Base)w.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, site.Position, 0, 0);
			return sites;
		}

		[Fact]
		public void StartOpensMainMenu()
		{
			using (GameProcess game = new GameProcess())
			{
				string s = game.Send("wait 2");
				Assert.Contains("sprite UI/Menus/MainScreen 0 0 1024 768", s);
				Assert.Contains("sprite UI/Menus/StartSkirmish 384 346 256 64", s);
				Assert.Contains("sprite UI/Menus/ExitGame 384 461 256 64", s);
				Assert.Contains("sprite Arrows/brush", s);
				Assert.Contains("music Audio/newkara", s);
			}
		}

		[Fact]
		public void MenuNavigation()
		{
			ToMainMenu();
			string s = G.Send("mouse 512 500\nwait 2");
			Assert.Contains(ExitMarker, s);
			Assert.Contains("sound Audio/UISelected", s);
			Assert.Contains(StartMarker, G.Send("mouse 100 100\nwait 1", Key("Up")));
			Assert.Contains(ExitMarker, G.Send(Pad("DPadDown")));
			s = G.Send(Pad("DPadUp"), Key("Enter"), "wait 2");
			Assert.Contains("startskirmish clicked.", s);
			Assert.IsType<BattleGameState>(Tanarec.Instance.CurrentGameState);
			Assert.Contains("sprite UI/Menus/ResultsScreen", G.Send(Quit()));
			Assert.Contains("sprite UI/Menus/MainScreen", G.Send(Key("Back")));
			Assert.Contains("sprite UI/Menus/ResultsScreen", G.Send(Pad("B")));
			s = G.Send(Pad("DPadDown"), Pad("A"), "wait 2");
			Assert.Contains("mainmenu clicked.", s);
			Assert.Contains("sprite UI/Menus/MainScreen", s);
		}

		[Fact]
		public void ExitButtonEndsTheProgram()
		{
			using (GameProcess game = new GameProcess())
			{
				Assert.Contains("exitgame clicked.", game.Send("wait 2", GameDriver.Click(512, 500)));
				Assert.True(game.Process.WaitForExit(20000));
				Assert.Equal(0, game.Process.ExitCode);
			}
		}

		[Fact]
		public void InGameMenu()
		{
			G.NewSkirmish();
			// The menu's buttons went with its screen: direction keys find nothing to select.
			System.Threading.Thread keys = new System.Threading.Thread(() =>
			{
				JalvazoUIManager.Instance.KeyReleased(Microsoft.Xna.Framework.Input.Keys.Down);
				JalvazoUIManager.Instance.ButtonReleased(Microsoft.Xna.Framework.Input.Buttons.DPadUp);
			}) { IsBackground = true };
			keys.Start();
			Assert.True(keys.Join(5000));
			Assert.Contains("sprite UI/InGame/ingameui", G.Send(Key("Escape")));
			Assert.DoesNotContain("sprite UI/InGame/ingameui", G.Send(Key("Escape")));
			Assert.Contains("sprite UI/InGame/ingameui", G.Send(GameDriver.Click(820, 732)));
			string s = G.Send(GameDriver.Click(512, 541));
			Assert.DoesNotContain("sprite UI/InGame/ingameui", s);
			Assert.Contains("sound Audio/UISelected", s);
			Assert.IsType<BattleGameState>(Tanarec.Instance.CurrentGameState);
			// Quit pressed on the update after a capture, while the new fort waits to be listed.
			G.Send(Key("Escape"), "mouse 512 476\nwait 2");
			World.Instance.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, World.Instance.BaseSiteList.First(b => b.OccupyingBase == null).Position, 1, 1);
			int forts = Global.PlayerController[1].PlayerStatistics.BasesBuilt + 1;
			s = G.Send("button left down\nwait 1\nbutton left up\nwait 2");
			Assert.Contains("sprite UI/Menus/ResultsScreen", s);
			Assert.Matches(@"\(Red\) +\d+ +\d+ +" + forts + " +0 ", s);
			Assert.IsType<SkirmishMenuGameState>(Tanarec.Instance.CurrentGameState);
		}

		[Fact]
		public void EndOfBattleAndANewCleanSkirmish()
		{
			BattleGameState first = G.NewSkirmish();
			// A loop around the blue squads, wide enough not to start on one: a selection that must not
			// outlive the battle.
			List<Squad> blue = World.Instance.SquadListByCombatSide[0];
			Vector3 c = blue.Aggregate(Vector3.Zero, (sum, q) => sum + q.Position) / blue.Count;
			List<string> loop = new List<string>();
			for (int i = 0; i <= 12; i++)
				loop.Add(GameDriver.MouseAt(c + 90 * new Vector3((float)Math.Cos(i * Math.PI / 6), 0, (float)Math.Sin(i * Math.PI / 6))) + (i == 0 ? "\nwait 1\nbutton left down" : "") + "\nwait 1");
			G.Send(string.Join("\n", loop), "button left up\nwait 2");
			Assert.NotEmpty(Tanarec.Instance.SquadSelect.MultipleSelectedSquads);

			string s = G.Send(Quit());
			Assert.Contains("Units raised     Units Lost     Forts established   Forts Lost      Total Score", s);
			PlayerStatistics st = Global.PlayerController[0].PlayerStatistics;
			Assert.Matches(@"Azure Arrows   \(Blue\) +" + st.UnitsBuilt + " +0 +" + st.BasesBuilt + @" +0 +\d+\\n", s);
			Assert.True(st.UnitsBuilt >= 17);
			Assert.Contains("War duration: 0 hours, 0 minutes, ", s);
			s = G.Send(GameDriver.Click(512, 670));
			Assert.Contains("sprite UI/Menus/MainScreen", s);
			Assert.Equal(1, Count(s, "sprite UI/Menus/StartSkirmish"));

			// Enter on Start skirmish timed so that the battle's first update is a victory check: the
			// clock set to a multiple of 10, which frames of one or two updates may never reach.
			G.Send("mouse 512 378\nwait 1\nkey Enter down\nwait 1");
			typeof(Tanarec).GetField("tanarecupdatecount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Tanarec.Instance, Tanarec.Instance.UpdateCount / 10 * 10 + 10);
			s = G.Send("key Enter up\nwait 2");
			Assert.NotSame(first, Tanarec.Instance.CurrentGameState);
			Assert.DoesNotContain("sprite UI/Menus/", s);
			Assert.DoesNotContain("defeated", s);
			Assert.Empty(Tanarec.Instance.SquadSelect.MultipleSelectedSquads);
			World w = World.Instance;
			Assert.Equal(17, w.SquadList.Count(q => q.CombatSide == 0 && q.SquadGenre == SquadGenres.SQUAD_Pusher));
			Assert.Equal(0, w.SquadList.Min(q => q.GUID));
		}

		[Fact]
		public void MenuScreensWrapAndGoBack()
		{
			string s = ToMainMenu();
			Assert.Equal(1, Count(s, "sprite UI/Menus/StartSkirmish"));
			// Nothing selected after a load: Left lands on the first button, then wraps to the last.
			Assert.Contains(StartMarker, G.Send(Key("Left")));
			Assert.Contains(ExitMarker, G.Send(Key("Left")));
			Assert.Contains(StartMarker, G.Send(Key("Right")));
			Assert.Contains(ExitMarker, G.Send(Pad("DPadRight")));
			// Back returns to the results screen it came from, which is rebuilt with its table.
			BaseGameState menu = Tanarec.Instance.CurrentGameState;
			s = G.Send(Key("Back"));
			Assert.Contains("sprite UI/Menus/ReturnToMenu 384 653 256 64", s);
			Assert.Contains("Total Score", s);
			// mainmenu is a file button: the same state loads MainMenu.txt, and the table goes.
			s = G.Send(GameDriver.Click(512, 700));
			Assert.Same(menu, Tanarec.Instance.CurrentGameState);
			Assert.Contains("sprite UI/Menus/MainScreen", s);
			Assert.DoesNotContain("Total Score", s);
			Assert.Equal(2, JalvazoUIManager.Instance.ButtonList.Count);
			// Back walks the history back to the first screen, and there does nothing.
			string[] backs = { G.Send(Enumerable.Repeat(Key("Back"), 200).ToArray()), G.Send(Key("Back")) };
			Assert.All(backs, b => Assert.Contains("sprite UI/Menus/MainScreen", b));
		}

		[Fact]
		public void SevenFortsHeldFor10000UpdatesWin()
		{
			G.NewSkirmish();
			try
			{
				SevenForts();
				string s = G.Send("wait 6");
				Assert.Contains("Protect the forts to secure victory.", s);
				Assert.Matches("Blue victory in (100|99)\"", s);
				Assert.Matches("Blue victory in [12]\"", G.Send("wait 5900"));
				Assert.IsType<BattleGameState>(Tanarec.Instance.CurrentGameState);
				s = G.Send("wait 150");
				Assert.Contains("sprite UI/Menus/ResultsScreen", s);
				Assert.Matches(@"HUMAN VICTORY\\n\\n.*Azure Arrows   \(Blue\) +\d+ +0 +7 +0 ", s);
			}
			finally { World.Instance.enemyplayer.Active = true; }
		}

		[Fact]
		public void LosingAFortRestartsTheCountdown()
		{
			G.NewSkirmish();
			try
			{
				List<BaseSite> sites = SevenForts();
				Assert.Matches("Blue victory in 9[0-2]\"", G.Send("wait 600"));
				sites[0].OccupyingBase.Life = 0;
				string s = G.Send("wait 10");
				Assert.Contains("The enemy has destroyed one of our forts!\\nOur countdown to victory has been thwarted.", s);
				Assert.Contains("Forts captured: Player 6/7  Computer " + World.Instance.SquadListByCombatSide[1].Count(q => q is Base) + "/7", s);
				Assert.Null(sites[0].OccupyingBase);
				Assert.Equal(1, Global.PlayerController[0].PlayerStatistics.BasesLost);
				World.Instance.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, sites[0].Position, 0, 0);
				Assert.Contains("Blue victory in 99\"", G.Send("wait 20"));
				Assert.Equal(8, Global.PlayerController[0].PlayerStatistics.BasesBuilt);
			}
			finally { World.Instance.enemyplayer.Active = true; }
		}

		[Fact]
		public void LosingEverySquadLoses()
		{
			G.NewSkirmish();
			List<Squad> blue = World.Instance.SquadList.Concat(World.Instance.ToBeAddedSquadList).Where(q => q.CombatSide == 0).ToList();
			int units = blue.Count(q => q.SquadGenre != SquadGenres.SQUAD_Base), forts = blue.Count - units;
			foreach (Squad q in blue)
				q.Life = 0;
			string s = G.Send("wait 12");
			Assert.Contains("sound Audio/Explode", s);
			Assert.Contains("Player defeated.", s);
			Assert.Empty(World.Instance.SquadListByCombatSide[0]);
			s = G.Send("wait 80");
			Assert.IsType<SkirmishMenuGameState>(Tanarec.Instance.CurrentGameState);
			Match blueRow = Regex.Match(s, @"\(Blue\) +(\d+) +(\d+) +(\d+) +(\d+) +(\d+)");
			Match redRow = Regex.Match(s, @"\(Red\) +(\d+) +(\d+) +(\d+) +(\d+) +(\d+)");
			Func<Match, int, int> n = (m, i) => int.Parse(m.Groups[i].Value);
			Assert.Equal(units, n(blueRow, 2));
			Assert.Equal(forts, n(blueRow, 4));
			Assert.Equal(n(redRow, 1) + 2 * units + 2 * n(redRow, 3) + 10 * forts, n(redRow, 5));
			Assert.Equal(n(blueRow, 1) + 2 * n(redRow, 2) + 2 * n(blueRow, 3) + 10 * n(redRow, 4), n(blueRow, 5));
		}
	}
}
