using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using VELDATIX.Cartography;
using Xunit;

namespace MIRELIX.Tests
{
	/// <summary>
	/// Combat, fort capture, crates and the computer opponent with its A* routes.
	/// </summary>
	[Collection("Game")]
	public class OpponentTests
	{
		static GameDriver G { get { return GameDriver.Game; } }
		static World W { get { return World.Instance; } }
		static List<Squad> Blue { get { return W.SquadListByCombatSide[0]; } }
		static List<EnemyArmy> Armies { get { return W.enemyplayer.EnemyArmyList; } }

		static void Park(Squad s, Vector3 p)
		{
			s.Position = p;
			s.Movement.WaypointList.Clear();
			s.Movement.Destination = p;
			s.Movement.Speed = 0;
		}

		/// <summary>
		/// How much of the straight way from a to b lies on deep water or mountains, looked at every half unit.
		/// </summary>
		static float Blocked(Vector3 a, Vector3 b)
		{
			float length = (b - a).Length(), blocked = 0;
			for (float t = 0; t <= length; t += 0.5f)
			{
				char tile = W.Map.GetMapTile(Vector3.Lerp(a, b, t / Math.Max(length, 1)));
				if (tile == 'D' || tile == 'M') blocked += 0.5f;
			}
			return blocked;
		}

		static List<Vector3> Route(Squad s)
		{
			List<Vector3> route = new List<Vector3> { s.Position, s.Movement.Destination };
			route.AddRange(s.Movement.WaypointList);
			return route;
		}

		static bool Clear(List<Vector3> route)
		{
			for (int i = 0; i + 1 < route.Count; i++)
				// A tile's corner cut shorter than TestRay's 5-unit step, which the squad slides round.
				if (Blocked(route[i], route[i + 1]) >= 5) return false;
			return true;
		}

		/// <summary>
		/// A free site as far as can be from every squad but the given ones.
		/// </summary>
		static BaseSite LoneSite(params Squad[] but)
		{
			return W.BaseSiteList.Where(b => b.OccupyingBase == null).OrderByDescending(b => W.SquadList.Where(s => !but.Contains(s))
				.Min(s => Vector3.Distance(s.Position, b.Position))).First();
		}

		/// <summary>
		/// A blue squad may stand on a site when the battle starts and take it at once.
		/// </summary>
		static int BlueForts()
		{
			return W.BaseSiteList.Count(b => b.OccupyingBase != null && b.OccupyingBase.CombatSide == 0);
		}

		static int Forts(int side) { return W.SquadListByCombatSide[side].Count(q => q is Base); }

		/// <summary>
		/// Frames up to just after an update 1 modulo 10, which refreshes the forts counter.
		/// </summary>
		static string Refreshed()
		{
			string shown;
			do shown = G.Send("wait 1"); while (Tanarec.Instance.UpdateCount % 10 != 2 && Tanarec.Instance.UpdateCount % 10 != 3);
			return shown;
		}

		/// <summary>
		/// No crates: a squad that reaches one stops there, and one of either side makes a wagon.
		/// </summary>
		static void NoCrates()
		{
			foreach (Crate crate in W.cratesystem.CrateList)
				crate.Terminate();
			W.cratesystem.CrateList.Clear();
		}

		[Fact]
		public void SalvosShieldsDeathsAndStatistics()
		{
			G.NewSkirmish();
			NoCrates();
			Squad blue = Blue[0], red = Armies[0].SquadList[0];
			Vector3 p = new Vector3(-100, 0, -220);
			Park(blue, p);
			Park(red, p + new Vector3(15, 0, 0));
			Vector2 m = W.Map.WorldToMinimap(p);
			string shown = G.Send(GameDriver.Click((int)(m.X * 1024), (int)(m.Y * 768)), "wait 80");
			Assert.Contains("text \"" + red.Name + "\"", shown);
			Assert.True(red.Life < red.MaxLife);
			Assert.True(red.Shield.Charge > 0 && Vector3.Dot(red.Shield.ShieldOffset, blue.Position - red.Position) > 0);

			int lost = Global.PlayerController[1].PlayerStatistics.UnitsLost;
			List<Squad> reds = W.SquadListByCombatSide[1].Where(q => !(q is Base)).ToList();
			red.Life = 30;
			for (int i = 0; i < 150 && W.SquadList.Contains(red); i++)
			{
				int life = red.Life, from = Tanarec.Instance.UpdateCount;
				shown = G.Send("wait 1");
				// Hits wait for an update that is a multiple of five.
				if (red.Life != life)
					Assert.Contains(Enumerable.Range(from, Tanarec.Instance.UpdateCount - from), c => c % 5 == 0);
			}
			Assert.Contains("sound Audio/Explode", shown);
			Assert.DoesNotContain("text \"" + red.Name + "\"", shown);
			Assert.DoesNotContain(red, W.SquadListByCombatSide[1]);
			Assert.DoesNotContain(red, Armies[0].SquadList);
			// Each red squad gone counts once.
			Assert.Equal(lost + reds.Count(q => !W.SquadList.Contains(q)), Global.PlayerController[1].PlayerStatistics.UnitsLost);
		}

		[Fact]
		public void SquadOnEmptySiteBuildsFort()
		{
			G.NewSkirmish();
			Squad blue = Blue[0], red = Armies[0].SquadList[0];
			BaseSite site = LoneSite(blue, red);
			Vector3 home = red.Position;
			int forts = BlueForts() + 1;
			Park(blue, site.Position + new Vector3(5, 0, 0));
			Park(red, site.Position - new Vector3(25, 0, 0));
			G.Send("wait 20");
			Assert.Null(site.OccupyingBase);

			Park(red, home);
			string shown = G.Send("wait 20");
			Assert.Equal(0, site.OccupyingBase.CombatSide);
			Assert.Contains("We now control " + (forts == 1 ? " 1 fort." : forts + " forts."), shown);
			// A blue squad pushed onto a site at the start may take it meanwhile: the counter counts both.
			shown = Refreshed();
			Assert.Contains("Forts captured: Player " + Forts(0) + "/7", shown);
		}

		[Fact]
		public void SquadAtCrateTurnsItIntoWagon()
		{
			G.NewSkirmish();
			Squad blue = Blue[0];
			Crate crate = W.cratesystem.CrateList.OrderByDescending(c => W.SquadList.Min(s => Vector3.Distance(s.Position, c.Position))).First();
			Park(blue, crate.Position + new Vector3(12, 0, 0));
			G.Send("wait 40");
			Assert.DoesNotContain(crate, W.cratesystem.CrateList);
			Wagon wagon = (Wagon)W.SquadList.Single(s => s is Wagon && Vector3.Distance(s.Position, crate.Position) < 3);
			Assert.Equal(0, wagon.CombatSide);
			Assert.Equal(100, wagon.Supply);
		}

		[Fact]
		public void ArmiesTakeFreeSitesAlongRoutesAroundWater()
		{
			G.NewSkirmish();
			G.Send("wait 20");
			Assert.Equal(Armies.Count, Armies.Select(a => a.BaseTarget).Distinct().Count());
			foreach (EnemyArmy army in Armies)
				foreach (Squad s in army.SquadList)
				{
					// A squad that came upon a crate stopped there.
					if (s.Movement.WaypointList.Count > 0)
						Assert.Equal(army.BaseTarget.Position, Route(s).Last());
					Assert.True(Clear(Route(s)));
				}

			// A red squad may have stood on a site at the start and taken it at once.
			int forts = Forts(1) + 1;
			string shown = "", captured = "The enemy has captured " + (forts == 1 ? " 1 fort." : forts + " forts.");
			for (int i = 0; i < 20 && !shown.Contains(captured); i++)
				shown = G.Send("wait 300");
			Assert.Contains(captured, shown);
			shown = Refreshed();
			Assert.Contains("Computer " + Forts(1) + "/7", shown);
			Assert.Contains(W.BaseSiteList, b => b.OccupyingBase != null && b.OccupyingBase.CombatSide == 1);
		}

		[Fact]
		public void ArmySentAcrossTheMapWalksAroundWaterAndMountains()
		{
			G.NewSkirmish();
			NoCrates();
			EnemyArmy army = Armies[0];
			Armies.RemoveAll(a => a != army);
			army.CalculatePosition();
			BaseSite site = W.BaseSiteList.Where(b => Blocked(army.ArmyPos, b.Position) > 10 && Blue.All(s => Vector3.Distance(s.Position, b.Position) > 150))
				.OrderBy(b => Vector3.Distance(army.ArmyPos, b.Position)).First();
			// Nothing else may turn it aside: no boredom, no call to defend, hits ignored.
			army.Boredom = 1000000;
			army.AssistingBase = true;
			army.PlayerEncounteredTimer = 1000000;
			army.BaseTarget = site;
			army.Destination = site.Position;
			army.GoToPosition(site.Position);
			foreach (Squad s in army.SquadList)
			{
				Assert.True(s.Movement.WaypointList.Count > 1);
				Assert.True(Clear(Route(s)));
			}
			Func<bool> there = () => army.SquadList.Any(s => Vector3.Distance(s.Position, site.Position) < 10);
			// Looked at more often than a squad takes to walk onto the site and off again.
			for (int i = 0; i < 120 && !there(); i++)
				G.Send("wait 100");
			Assert.True(there());
			Assert.Equal(1, site.OccupyingBase.CombatSide);
		}

		[Fact]
		public void ArmiesAnswerCallsForHelpAndDefendTheirForts()
		{
			G.NewSkirmish();
			G.Send("wait 20");
			foreach (EnemyArmy army in Armies)
				army.BaseTarget = null;
			Squad blue = Blue[0];
			// Away from any fort a red squad took at the start, which would call every army to defend it.
			Vector3 at = Enumerable.Range(0, 8).Select(k => new Vector3(150 * (float)Math.Cos(k * 0.8f), 0, 150 * (float)Math.Sin(k * 0.8f) - 150))
				.First(v => W.Map.GetMapTile(v) == ' ' && W.SquadListByCombatSide[1].All(q => !(q is Base) || Vector3.Distance(q.Position, v) > 120));
			for (int i = 0; i < Armies[0].SquadList.Count; i++)
				Park(Armies[0].SquadList[i], at + new Vector3(0, 0, 4 * i));
			Armies[0].CalculatePosition();
			Park(blue, at + new Vector3(15, 0, 0));
			G.Send("wait 30");
			Assert.Contains(Armies, a => a.PlayerEncounteredTimer > 0);
			Assert.Contains(Armies, a => a.Assisting && a.PlayerEncounteredTimer <= 0);

			EnemyArmy guard = Armies.First(a => !a.AssistingBase);
			BaseSite site = LoneSite(guard.SquadList.ToArray());
			for (int i = 0; i < guard.SquadList.Count; i++)
				Park(guard.SquadList[i], site.Position + new Vector3(4 * i, 0, 0));
			G.Send("wait 20");
			Assert.Equal(1, site.OccupyingBase.CombatSide);
			Vector3 spot = Enumerable.Range(0, 8).Select(k => site.Position + new Vector3((float)Math.Cos(k * 0.8f), 0, (float)Math.Sin(k * 0.8f)) * 60)
				.First(v => W.enemyplayer.FindPath(site.Position, v) != null);
			Park(blue, spot);
			G.Send("wait 2");
			Assert.True(guard.AssistingBase);
			Assert.All(guard.SquadList, s => Assert.Equal(blue.Position, Route(s).Last()));

			// Hit with no other army within 300, an army heads for the nearest one.
			EnemyArmy lone = Armies.First(a => a != guard && a.PlayerEncounteredTimer <= 0);
			Armies.RemoveAll(a => a != lone && a != guard);
			Vector3 far = Enumerable.Range(0, 16).Select(k => guard.ArmyPos + 350 * new Vector3((float)Math.Cos(k * 0.4f), 0, (float)Math.Sin(k * 0.4f)))
				.First(v => W.enemyplayer.FindPath(v, guard.ArmyPos) != null && W.BaseSiteList.All(b => Vector3.Distance(b.Position, v) > 30)
					&& W.SquadListByCombatSide[1].All(q => !(q is Base) || Vector3.Distance(q.Position, v) > 200));
			for (int i = 0; i < lone.SquadList.Count; i++)
				Park(lone.SquadList[i], far + new Vector3(0, 0, 4 * i));
			lone.CalculatePosition();
			Park(blue, far + new Vector3(15, 0, 0));
			G.Send("wait 30");
			Assert.True(lone.PlayerEncounteredTimer > 0);
			Assert.All(lone.SquadList, s => Assert.True(Vector3.Distance(Route(s).Last(), guard.ArmyPos) < 30));
		}

		[Fact]
		public void ReinforcementsEvery20001Updates()
		{
			G.NewSkirmish();
			Squad blue = Blue[0];
			BaseSite site = LoneSite(blue);
			Park(blue, site.Position + new Vector3(5, 0, 0));
			G.Send("wait 5");
			Assert.Equal(0, site.OccupyingBase.CombatSide);
			Func<int> squads = () => Blue.Count(s => s is Pusher && Vector3.Distance(s.Position, site.Position) < 15);
			int before = squads();
			// The clock moved on to 50 updates before the next reinforcements, as if waited for.
			FieldInfo count = typeof(Tanarec).GetField("tanarecupdatecount", BindingFlags.NonPublic | BindingFlags.Instance);
			int now = Tanarec.Instance.UpdateCount;
			count.SetValue(Tanarec.Instance, now - now % 20001 + 20001 - 50);
			Assert.Contains("Reinforcements in 0", G.Send("wait 20"));
			Assert.Contains("Reinforcements have arrived.", G.Send("wait 20"));
			Assert.InRange(squads() - before, 2, 3);
		}

		[Fact]
		public void FogOfWarHidesRedSquadsNoBlueSquadSees()
		{
			G.NewSkirmish();
			// No crate for a red squad to make a wagon of, which blue squads would see.
			NoCrates();
			// Forts are never hidden: the minimap's red symbols beyond them are squads'.
			Func<string, int> shown = screen => screen.Split('\n').Count(l => l.StartsWith("sprite Squads/red ")) - Forts(1);
			Assert.Equal(0, shown(G.Send("wait 70")));
			Squad red = Armies[0].SquadList[0];
			Vector3 home = red.Position;
			Park(red, Blue[0].Position + new Vector3(0, 0, -60));
			Assert.Equal(1, shown(G.Send("wait 70")));
			Assert.True(red.Visible);
			Park(red, home);
			Assert.Equal(0, shown(G.Send("wait 70")));
			Assert.False(red.Visible);
		}

		[Fact]
		public void AStar_FindsTheWayThroughAGapAndNoneThroughAWall()
		{
			Graph graph = new Graph();
			Node[,] n = new Node[5, 5];
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 5; y++)
					n[x, y] = graph.AddNode(x, 0, y);
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 5; y++)
				{
					if (x < 4) { graph.AddArcWithoutCheck(n[x, y], n[x + 1, y], 1); graph.AddArcWithoutCheck(n[x + 1, y], n[x, y], 1); }
					if (y < 4) { graph.AddArcWithoutCheck(n[x, y], n[x, y + 1], 1); graph.AddArcWithoutCheck(n[x, y + 1], n[x, y], 1); }
				}
			// A wall across x = 2 with a gap at y = 4.
			for (int y = 0; y < 4; y++)
				n[2, y].Passable = false;
			AStar astar = new AStar(graph);
			Assert.True(astar.SearchPath(n[0, 0], n[4, 0]));
			Node[] path = astar.PathByNodes;
			Assert.Equal(13, path.Length);
			Assert.Same(n[0, 0], path[0]);
			Assert.Same(n[4, 0], path[12]);
			Assert.Contains(n[2, 4], path);
			for (int i = 0; i + 1 < path.Length; i++)
				Assert.Contains(path[i].OutgoingArcs, a => a.EndNode == path[i + 1]);

			n[2, 4].Passable = false;
			Assert.False(astar.SearchPath(n[0, 0], n[4, 0]));
			Assert.Null(astar.PathByNodes);
		}

		[Fact]
		public void MapPathfinder_RoutesAroundTheRiverAndTrimsOnlyClearSpans()
		{
			if (!(Tanarec.Instance.CurrentGameState is BattleGameState))
				G.NewSkirmish();
			EnemyPlayer ep = W.enemyplayer;
			Vector3 from = new Vector3(-200, 0, -100), to = new Vector3(-200, 0, 100);
			Assert.True(Blocked(from, to) > 10);
			Node[] path = ep.FindPath(from, to);
			List<Vector3> nodes = path.Select(node => ep.ConvertXNAVec3(node.Position)).ToList();
			Assert.True(Clear(nodes));
			List<Vector3> trimmed = ep.TrimNodeList(path).Select(node => ep.ConvertXNAVec3(node.Position)).ToList();
			Assert.InRange(trimmed.Count, 3, nodes.Count - 1);
			Assert.Equal(nodes[0], trimmed[0]);
			Assert.Equal(nodes.Last(), trimmed.Last());
			Assert.True(Clear(trimmed));
			Assert.Null(ep.FindPath(from, new Vector3(-200, 0, -5)));
			// Clear ground 28 units from the east border has a node of its own.
			Assert.NotNull(ep.FindPath(new Vector3(362, 0, -200), new Vector3(300, 0, -200)));
		}
	}
}
