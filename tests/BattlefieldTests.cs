/*
 * These tests drive one running game through GameDriver: Game.Send plays scripted input ("key",
 * "mouse", "button", "wheel", "wait N" frames) and returns the screen as text, listing sprites,
 * quoted text and a triangle count, which the tests search with regular expressions. The tests
 * also read and set World and Tanarec state directly, for example to place squads or aim the
 * camera. Over must come first in a battlefield test, since it starts the skirmish the rest works
 * on. Drag returns with the left button still down, so a "button left up" must follow it. The
 * Cleanbox tests at the end need no game and check pure geometry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Xunit;

namespace MIRELIX.Tests
{
	/// <summary>
	/// The battlefield: starting a skirmish, the camera, moving and loop-selecting squads, the
	/// detail panel, and Cleanbox's geometry under them.
	/// </summary>
	[Collection("Game")]
	public class BattlefieldTests
	{
		/// <summary>
		/// This is one game shared by the whole "Game" collection, which xUnit runs one test at a
		/// time. The battlefield tests begin with NewSkirmish, directly or through Over, so that
		/// they do not depend on what an earlier test left.
		/// </summary>
		static GameDriver Game { get { return GameDriver.Game; } }
		/// <summary>
		/// Index 0 is the side whose squads are drawn as "Squads/blue" sprites, as the first test
		/// counts.
		/// </summary>
		static List<Squad> Blue { get { return World.Instance.SquadListByCombatSide[0]; } }
		/// <summary>
		/// The blue squads without the forts and wagons that squads may have made by the start.
		/// </summary>
		static List<Squad> Pushers { get { return Blue.Where(s => s.SquadGenre == SquadGenres.SQUAD_Pusher).ToList(); } }

		/// <summary>
		/// Takes pixels of a 1024×768 screen and scales them to 0–1 fractions before ScreenToWorld.
		/// For example, At(512, 384) passes (0.5, 0.5), the centre that Center uses.
		/// </summary>
		static Vector3 At(float x, float y) { return Tanarec.Instance.ScreenToWorld(new Vector2(x / 1024f, y / 768f)); }
		static Vector3 Center() { return At(512, 384); }
		/// <summary>
		/// Gives the ground distance between the points under the left and right screen edges at
		/// mid-height, so it grows when the camera zooms out and shrinks when it zooms in.
		/// </summary>
		static float ViewWidth() { return (At(1023, 384) - At(0, 384)).Length(); }
		/// <summary>
		/// If the screen text has no "triangles N", the empty group makes int.Parse throw, failing
		/// the test.
		/// </summary>
		static int Triangles(string screen) { return int.Parse(Regex.Match(screen, @"triangles (\d+)").Groups[1].Value); }

		/// <summary>
		/// A fresh skirmish without crates (a squad that reaches one stops), the camera looking
		/// straight down on the point.
		/// </summary>
		static void Over(Vector3 point)
		{
			Game.NewSkirmish();
			foreach (Crate crate in World.Instance.cratesystem.CrateList)
				crate.Terminate();
			World.Instance.cratesystem.CrateList.Clear();
			// Turns the camera a quarter turn about X, which the summary above calls looking
			// straight down.
			Tanarec.Instance.CameraMatrix.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.PiOver2);
			// X and Z are the point's, negated. Y stays within the -750 bound that the last camera
			// check asserts after a long zoom-out.
			Tanarec.Instance.CameraMatrix.Position = new Vector3(-point.X, -300, -point.Z);
			// Runs one frame with the new camera before callers read positions through At.
			Game.Send("wait 1");
		}

		static void Place(Squad squad, Vector3 position)
		{
			squad.Position = position;
			// The destination is set to the same point and the waypoints are cleared, so the squad
			// stays where it is put instead of walking on to an earlier target. Squads without
			// Movement throw here, which is why LoopSelectsSquadsThatThenMoveTogether filters on
			// it.
			squad.Movement.Destination = position;
			squad.Movement.WaypointList.Clear();
		}

		/// <summary>
		/// Left press at the squad, the pointer through the points, still held.
		/// </summary>
		static string Drag(Vector3 from, IEnumerable<Vector3> through)
		{
			// Each step gets one frame, so the game sees the press and every pointer position
			// separately.
			List<string> commands = new List<string> { GameDriver.MouseAt(from), "wait 1", "button left down", "wait 1" };
			foreach (Vector3 point in through)
				commands.AddRange(new[] { GameDriver.MouseAt(point), "wait 1" });
			return Game.Send(commands.ToArray());
		}

		static string RightClick(Vector3 at)
		{
			// The two frames after release give the detail panel time to appear in the returned
			// screen.
			return Game.Send(GameDriver.MouseAt(at), "wait 1", "button right down", "wait 1", "button right up", "wait 2");
		}

		[Fact]
		public void StartSkirmishShowsTheBattlefield()
		{
			// The reinforcements countdown must not wrap round to 200 during the test: near them, they come first.
			if (20001 - Tanarec.Instance.UpdateCount % 20001 < 1000)
				Game.Send("wait 600");
			Game.NewSkirmish();
			string screen = Game.Send("wait 1");
			Assert.DoesNotContain("UI/Menus/StartSkirmish", screen);
			Assert.Contains("Capture and hold 7 forts to win.", screen);
			Assert.Matches(@"Forts captured: Player \d/7 +Computer \d/7", screen);
			Assert.Contains("text \"Light Infantry\\nHeavy Infantry\\n", screen);
			Assert.Contains("text \"50\\n75\\n", screen);
			Assert.Contains("sprite UI/InGame/InkPotMiniMap", screen);
			// A wagon or fort made on the last update is listed on the next, but shown already.
			Assert.Equal(Blue.Count + World.Instance.ToBeAddedSquadList.Count(s => s.CombatSide == 0), Regex.Matches(screen, "sprite Squads/blue ").Count);
			// There is one yellow sprite per base site.
			Assert.Equal(World.Instance.BaseSiteList.Count, Regex.Matches(screen, "sprite Squads/yellow ").Count);
			Assert.Equal(17, Pushers.Count);
			// Placed within 50, then pushed apart a little where they overlap.
			Assert.All(Pushers, s => Assert.True(Math.Abs(s.Position.X + 230) <= 52 && Math.Abs(s.Position.Z - 150) <= 52));
			Assert.Equal(6, World.Instance.enemyplayer.EnemyArmyList.Count);
			// The computer's squads all start within 60 of (0, 0, -150), across the map from the
			// player's.
			Assert.All(World.Instance.SquadListByCombatSide[1], s => Assert.True(Vector3.Distance(s.Position, new Vector3(0, 0, -150)) < 60));

			// The first tutorial line stays shown for 400 frames while the countdown falls, and
			// the second line is up 150 frames later.
			string[] hints = File.ReadAllLines("Content/UI/InGame/tutorial.txt");
			int countdown = int.Parse(Regex.Match(screen, @"Reinforcements in (\d+)").Groups[1].Value);
			Assert.Contains("\"" + hints[0] + "\"", screen);
			screen = Game.Send("wait 400");
			Assert.Contains("\"" + hints[0] + "\"", screen);
			Assert.True(int.Parse(Regex.Match(screen, @"Reinforcements in (\d+)").Groups[1].Value) < countdown);
			Assert.Contains("\"" + hints[1] + "\"", Game.Send("wait 150"));

			// Two squads on one point are pushed apart too.
			Place(Pushers[1], Pushers[0].Position);
			Game.Send("wait 20");
			// The lower bound of 1 shows the squads were separated; the upper bound of 20 keeps
			// them close.
			Assert.InRange(Vector3.Distance(Pushers[0].Position, Pushers[1].Position), 1, 20);
		}

		[Fact]
		public void CameraKeysEdgesWheelDragAndMinimap()
		{
			Over(new Vector3(-100, 0, 100));
			Vector3 start = Center();
			Game.Send("key W down", "wait 30", "key W up", "wait 1");
			// Holding W for 30 frames moves the view centre 40 to 55 toward -Z, with X within 1 of
			// its start.
			Assert.InRange(Center().Z - start.Z, -55, -40);
			Assert.InRange(Center().X - start.X, -1, 1);
			float width = ViewWidth();
			Game.Send("key Q down", "wait 30", "key Q up", "wait 1");
			// Holding Q widens the view by more than 10%.
			Assert.True(ViewWidth() > width * 1.1f);
			Game.Send("key J down", "wait 30", "key J up", "wait 1");
			// After J, the ground 100 pixels above the centre lies more than 10 toward -X, so the
			// view has turned.
			Assert.True((At(512, 284) - Center()).X < -10);
			Game.Send("key L down", "wait 30", "key L up", "key I down", "wait 30", "key I up", "wait 1");
			Assert.True(Center().Z < start.Z - 100);
			// The pointer at the edge scrolls a unit a frame.
			Game.Send("key K down", "wait 30", "key K up", "mouse 0 384", "wait 30", "mouse 512 384", "wait 1");
			// Thirty frames at the left edge, at one unit a frame, give the -30 ± 2 checked here.
			Assert.InRange(Center().X - start.X, -32, -28);

			Game.Send("mouse 200 200", "wait 1");
			Vector3 pointed = At(200, 200);
			width = ViewWidth();
			Game.Send("wheel 120", "wait 60");
			Assert.True(ViewWidth() < width * 0.9f);
			// The wheel zooms in toward the pointer: the ground under (200, 200) moves less than 1
			// unit.
			Assert.True((At(200, 200) - pointed).Length() < 1);

			Vector3 before = Center();
			Game.Send("mouse 512 384", "wait 1", "button middle down", "wait 1", "mouse 612 484", "wait 5", "button middle up");
			Assert.True(Center().X < before.X - 20 && Center().Z < before.Z - 20);
			// After the middle-button drag, CameraLastGroundPos is within 1 of the ground under
			// the release point.
			Assert.True((At(612, 484) - Tanarec.Instance.CameraLastGroundPos).Length() < 1);

			Game.Send(GameDriver.Click(800, 600));
			Vector2 onMinimap = World.Instance.Map.WorldToMinimap(Center());
			// 800/1024 and 600/768 are both 0.78125, so the clicked minimap point must map back to
			// the view centre within 0.003.
			Assert.True(Vector2.Distance(onMinimap, new Vector2(800 / 1024f, 600 / 768f)) < 0.003f);

			Game.Send("key A down", "key W down", "key Q down", "wait 900", "key A up", "key W up", "key Q up", "wait 1");
			// After 900 frames of scrolling and zooming out, the camera is held at these bounds:
			// centre X ≥ -391, centre Z ≥ -301, position Y ≥ -750.
			Assert.True(Center().X >= -391 && Center().Z >= -301 && Tanarec.Instance.CameraMatrix.Position.Y >= -750);
		}

		[Fact]
		public void DraggedSquadWalksItsPathUpToDeepWater()
		{
			Over(new Vector3(-200, 0, 40));
			Squad squad = Pushers[0];
			Place(squad, new Vector3(-200, 0, 45));
			int before = Triangles(Game.Send("wait 1"));
			// Deep water begins at Z 20 below X -200.
			string screen = Drag(squad.Position, Enumerable.Range(1, 10).Select(i => new Vector3(-200, 0, 45 - 4 * i)));
			// More triangles show the path arrow being drawn while the button is still held.
			Assert.True(Triangles(screen) > before);
			// Dragging from a squad gives it a path without selecting it.
			Assert.Null(Tanarec.Instance.SquadSelect.SelectedSquad);
			Assert.InRange(squad.Movement.WaypointList.Count, 4, 6);
			// The arrow holds the drawn points alone, not the copies that take it to its end.
			Assert.InRange(squad.Movement.ArrowWaypointList.wayPoints.Count, 4, 6);
			Assert.All(squad.Movement.WaypointList, p => Assert.True(p.Z > 20 && p.Z < 41.5f));
			Game.Send("button left up", "wait 600");
			// On release, the squad walks its path and ends near the last point taken, 21.
			Assert.InRange(squad.Position.Z, 20, 25);
		}

		[Fact]
		public void LoopSelectsSquadsThatThenMoveTogether()
		{
			Over(new Vector3(-200, 0, 150));
			List<Squad> movers = Blue.Where(s => s.Movement != null).ToList();
			for (int i = 0; i < movers.Count; i++)
				Place(movers[i], new Vector3(-330 + 8 * (i % 5), 0, 230 + 8 * (i / 5)));
			Squad[] group = { movers[0], movers[1], movers[2] };
			Place(group[0], new Vector3(-200, 0, 150));
			Place(group[1], new Vector3(-185, 0, 150));
			Place(group[2], new Vector3(-195, 0, 135));
			Game.Send("wait 1");
			Vector3 middle = new Vector3(-193, 0, 145);
			// The loop starts at angle 0 and passes 12 points 30° apart on a circle of radius 30,
			// ending back at its start. The three group squads lie 8.6, 9.4 and 10.2 from its
			// middle.
			Drag(middle + new Vector3(30, 0, 0), Enumerable.Range(1, 12).Select(i => middle + 30 * new Vector3((float)Math.Cos(i * Math.PI / 6), 0, (float)Math.Sin(i * Math.PI / 6))));
			Game.Send("button left up", "wait 1");
			// The selection must hold exactly the three group squads, in that order.
			Assert.Equal(group, Tanarec.Instance.SquadSelect.MultipleSelectedSquads.ToArray());
			Assert.Equal(group, movers.Where(s => s.selectednode.Visible).ToArray());

			float[] starts = group.Select(s => s.Position.X).ToArray();
			// Dragging one selected squad 50 to the left gives paths to the whole selection.
			Drag(group[1].Position, Enumerable.Range(1, 10).Select(i => group[1].Position - new Vector3(5 * i, 0, 0)));
			Game.Send("button left up", "wait 300");
			for (int i = 0; i < group.Length; i++)
				Assert.True(group[i].Movement.WaypointList.Count > 0 && group[i].Position.X < starts[i] - 10);
			// A squad outside the loop gets no path.
			Assert.Empty(movers[3].Movement.WaypointList);
		}

		[Fact]
		public void RightClickShowsSquadAndFortPanels()
		{
			Over(new Vector3(-200, 0, 40));
			Squad squad = Pushers[0];
			// Shallow water at (-200, 25).
			Place(squad, new Vector3(-200, 0, 25));
			Game.Send("wait 2");
			string screen = RightClick(squad.Position);
			Assert.Contains("sprite UI/InGame/ScrollPlain", screen);
			// The squad's panel shows full hit points and the "Crossing water." state from the
			// shallow water.
			Assert.Matches(@"HP: 600/600\\nNRG: \d+/\d+\\nCrossing water\.", screen);

			Vector3 site = new Vector3(-150, 0, 70);
			// A fort is made directly on side 0 at the site.
			Squad fort = World.Instance.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, site, 0, 0);
			Game.Send("wait 2");
			// Clicking 2 units off the fort's centre still picks it for DetailedDisplay.
			screen = RightClick(site + new Vector3(2, 0, 0));
			Assert.Same(fort, ((BattleGameState)Tanarec.Instance.CurrentGameState).DetailedDisplay.squad);
			Assert.Matches(@"HP: \d+/\d+, NRG: \d+/\d+\\nCapacity: \d+/\d+\\nResource: ", screen);

			// Clicking here closes the panel: neither its scroll nor any "HP:" text remains.
			screen = RightClick(new Vector3(-250, 0, 80));
			Assert.DoesNotContain("ScrollPlain", screen);
			Assert.DoesNotContain("HP:", screen);
		}

		[Fact]
		public void WithinCountsEdgesAndNeedsOrderedCorners()
		{
			Vector2 topleft = new Vector2(1, 2), bottomright = new Vector2(3, 5);
			// Both corners are inside: (1, 5) and (3, 2) each lie on two edges. The six-float form
			// takes the point first, then the same two corners.
			Assert.True(Cleanbox.Within(new Vector2(1, 5), topleft, bottomright));
			Assert.True(Cleanbox.Within(3, 2, 1, 2, 3, 5));
			Assert.False(Cleanbox.Within(new Vector2(3.01f, 4), topleft, bottomright));
			Assert.False(Cleanbox.Within(2, 1.99f, 1, 2, 3, 5));
			// With the corners swapped, even a point in the middle is outside.
			Assert.False(Cleanbox.Within(new Vector2(2, 3), bottomright, topleft));
		}

		[Fact]
		public void InRangeIsStrict()
		{
			// Distance exactly 5 with range 5 is out; InRange needs strictly less.
			Assert.False(Cleanbox.InRange(new Vector3(3, 0, 4), Vector3.Zero, 5));
			Assert.True(Cleanbox.InRange(new Vector3(3, 7, 4), new Vector3(0, 7, 0), 5.01f));
			Assert.False(Cleanbox.InRange(new Vector2(0, 2), Vector2.Zero, 2));
			// √2 ≈ 1.414 is below 1.5.
			Assert.True(Cleanbox.InRange(new Vector2(1, 1), Vector2.Zero, 1.5f));
			// Offsets 3 and 4 give 9 + 16 = 25, the square of the distance without the root.
			Assert.Equal(25f, Cleanbox.Dist2DSquared(new Vector2(4, 6), new Vector2(1, 2)));
		}

		[Fact]
		public void AngFromGivesEachQuadrantTheFullTurn()
		{
			float pi = MathHelper.Pi;
			// The first pair is measured from the second. For example, (4, 7) from (5, 7) is an
			// offset of (-1, 0), which gives 0.5π.
			Assert.Equal(pi, Cleanbox.AngFrom(0, 1, 0, 0), 4);
			Assert.Equal(1.5f * pi, Cleanbox.AngFrom(1, 0, 0, 0), 4);
			Assert.Equal(0.5f * pi, Cleanbox.AngFrom(4, 7, 5, 7), 4);
			// A straight -Y offset gives 2π, not 0, so results lie in (0, 2π].
			Assert.Equal(2 * pi, Cleanbox.AngFrom(0, -1, 0, 0), 4);
			Assert.Equal(1.75f * pi, Cleanbox.AngFrom(1, -1, 0, 0), 4);
			Assert.Equal(0.25f * pi, Cleanbox.AngFrom(-1, -1, 0, 0), 4);
			// The offsets here are 1 in X and 1 in Z.
			Assert.Equal(1.25f * pi, Cleanbox.AngFromPoint(new Vector3(3, 9, 3), new Vector3(2, -4, 2)), 4);
		}

		[Fact]
		public void TurnAngleTakesTheShortWayRound()
		{
			// From 6.2 toward 0.1, the turn goes up through 2π to 6.3 rather than down by 6.1, and
			// the result is not wrapped back below 2π.
			Assert.Equal(6.2f + 0.1f, Cleanbox.TurnAngle(6.2f, 0.1f, 0.1f), 4);
			Assert.Equal(0.1f - 0.1f, Cleanbox.TurnAngle(0.1f, 6.2f, 0.1f), 4);
			// Within one step of the target, the angle lands on it exactly.
			Assert.Equal(2f, Cleanbox.TurnAngle(1.95f, 2f, 0.1f));
			Assert.Equal(3f - 0.1f, Cleanbox.TurnAngle(3f, 1f, 0.1f), 4);
			// Going the short way across 2π, 2π − 6.1 ≈ 0.18.
			Assert.Equal(0.18f, Cleanbox.AngDist(0.1f, 6.2f), 2);
		}

		[Fact]
		public void SphericalRoundTripAndQuadBasisKeepTheirAxes()
		{
			Vector3 v = new Vector3(3, -2, 7);
			// Converting to spherical and back must return within 0.001 of the start.
			Assert.True(Vector3.Distance(v, SphericalCoordinates.ToCartesian(SphericalCoordinates.FromCartesian(v))) < 0.001f);
			// A quad turned to face +X stands upright: its Up is the world's.
			Game.Send("wait 1");
			GraphicsQuad quad = Tanarec.Instance.CreateGraphicsQuad("BaseSite");
			quad.Direction = Vector3.UnitX;
			Assert.True(Vector3.Distance(Vector3.Up, quad.quad.World.Up) < 0.001f);
			// The quad is destroyed so it does not stay in the shared game.
			Tanarec.Instance.DestroyGraphicsQuad(quad);
		}

		[Fact]
		public void PointInPolyFollowsAConcaveLoop()
		{
			// A U: two arms over a base, with the notch between the arms outside.
			LinkedList<Vector2> u = new LinkedList<Vector2>(new[] {
				new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 3), new Vector2(2, 3),
				new Vector2(2, 0), new Vector2(3, 0), new Vector2(3, 4), new Vector2(0, 4) });
			// (0.5, 1) lies in the left arm and (1.5, 3.5) in the base. (1.5, 2) is in the notch,
			// and (3.5, 1) is right of the shape.
			Assert.True(Cleanbox.PointInPoly(new Vector2(0.5f, 1), u));
			Assert.True(Cleanbox.PointInPoly(new Vector2(1.5f, 3.5f), u));
			Assert.False(Cleanbox.PointInPoly(new Vector2(1.5f, 2), u));
			Assert.False(Cleanbox.PointInPoly(new Vector2(3.5f, 1), u));
			// The ray from (-1, 1) crosses the closing edge from the last corner to the first.
			LinkedList<Vector2> triangle = new LinkedList<Vector2>(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(0, 4) });
			Assert.True(Cleanbox.PointInPoly(new Vector2(1, 1), triangle));
			Assert.False(Cleanbox.PointInPoly(new Vector2(-1, 1), triangle));
			// (3, 3) lies past the edge from (4, 0) to (0, 4), since x + y = 6 > 4.
			Assert.False(Cleanbox.PointInPoly(new Vector2(3, 3), triangle));
			// A two-corner list encloses no area, so it contains nothing.
			Assert.False(Cleanbox.PointInPoly(new Vector2(0.1f, 0.1f), new LinkedList<Vector2>(new[] { new Vector2(0, 0), new Vector2(4, 4) })));
		}
	}
}
