using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TUIO;
using Xunit;
using static MIRELIX.NetworkHandler;

namespace MIRELIX.Tests
{
	/// <summary>
	/// Jobs 17 and 18 (multiplayer, multitouch) and the rules they rest on: NetworkHandler's packets
	/// both ways and TuioContainer's speeds and states.
	/// </summary>
	[Collection("Game")]
	public class NetworkTests
	{
		static GameDriver Game { get { return GameDriver.Game; } }
		static string Key(string key) { return "key " + key + " down\nwait 1\nkey " + key + " up\nwait 2"; }
		static readonly string Quit = Key("Escape") + "\n" + GameDriver.Click(512, 476), Start = GameDriver.Click(512, 378);

		/// <summary>
		/// Runs frames until the text shows: the other game's datagrams arrive in their own time.
		/// </summary>
		static bool Shows(Func<string> frame, string text)
		{
			for (int i = 0; i < 100; i++)
				if (frame().Contains(text))
					return true;
			return false;
		}

		static Point Find(string screen, string what)
		{
			Match m = Regex.Match(screen, what + " (-?\\d+) (-?\\d+)");
			Assert.True(m.Success, what);
			return new Point(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
		}

		static int LabelX(string screen, string name) { return Find(screen, "text \"" + name + "\"").X; }

		/// <summary>
		/// No crates: a squad that reaches one loses its path, and makes a wagon.
		/// </summary>
		static void NoCrates()
		{
			foreach (Crate crate in World.Instance.cratesystem.CrateList)
				crate.Terminate();
			World.Instance.cratesystem.CrateList.Clear();
		}

		/// <summary>
		/// A drag 60 pixels rightwards from the squad under a name label (centred 20 pixels above it).
		/// </summary>
		static string DragRight(string screen, string name)
		{
			Point at = Find(screen, "text \"" + name + "\"");
			int x = at.X + 2 * name.Length, y = at.Y + 20;
			string drag = "mouse " + x + " " + y + "\nwait 1\nbutton left down";
			for (int i = 1; i <= 6; i++)
				drag += "\nwait 1\nmouse " + (x + 10 * i) + " " + y;
			return drag + "\nwait 1\nbutton left up\nwait 2";
		}

		[Fact]
		public void TwoGamesOnThisMachinePlayOneBattle()
		{
			using (GameProcess host = new GameProcess())
			using (GameProcess guest = new GameProcess())
			{
				guest.Send("wait 2", Start);
				string[] squads = Regex.Matches(host.Send("wait 2", Start), "text \"([A-Z][a-z]+)\" ").Select(m => m.Groups[1].Value).ToArray();
				Assert.Contains("text \"Awaiting connection\"", host.Send(Key("F1")));
				Assert.Contains("text \"Connected\"", guest.Send(Key("F2")));
				string seen = null;
				Assert.True(Shows(() => seen = host.Send("wait 1"), "A player has joined the battle."));
				Assert.Contains("text \"Connected\"", seen);

				// Each draws a path for a squad, and the other game's squad walks it.
				int before = LabelX(guest.Send("wait 1"), squads[0]);
				host.Send(DragRight(seen, squads[0]));
				Assert.True(LabelX(guest.Send("wait 100"), squads[0]) > before + 15);
				before = LabelX(host.Send("wait 1"), squads[1]);
				guest.Send(DragRight(guest.Send("wait 1"), squads[1]));
				Assert.True(LabelX(host.Send("wait 100"), squads[1]) > before + 15);

				// Leaving the battle ends the session: the host hosts again with nobody reported
				// leaving, and a guest that leaves is reported.
				host.Send(Quit, GameDriver.Click(512, 670), Start);
				seen = host.Send(Key("F1"), "wait 2");
				Assert.Contains("text \"Awaiting connection\"", seen);
				Assert.DoesNotContain("has left", seen);
				guest.Send(Quit, GameDriver.Click(512, 670), Start);
				Assert.Contains("text \"Connected\"", guest.Send(Key("F2")));
				Assert.True(Shows(() => host.Send("wait 1"), "A player has joined the battle."));
				guest.Send(Quit);
				Assert.True(Shows(() => seen = host.Send("wait 1"), "The other player has left the battle."));
				Assert.Contains("text \"Disconnected\"", seen);
			}
		}

		/// <summary>
		/// A tracker's frame: an OSC bundle of /tuio/2Dcur alive, set (for a finger) and fseq.
		/// </summary>
		static void Touch(Vector2? finger)
		{
			object[][] messages = finger == null ? new[] { new object[] { "alive" } }
				: new[] { new object[] { "alive", 1 }, new object[] { "set", 1, finger.Value.X, finger.Value.Y, 0f, 0f, 0f } };
			List<byte> bundle = new List<byte>(Encoding.ASCII.GetBytes("#bundle\0\0\0\0\0\0\0\0\0"));
			foreach (object[] args in messages.Append(new object[] { "fseq", 1 }))
			{
				List<byte> b = new List<byte>();
				Action<string> text = s => { b.AddRange(Encoding.ASCII.GetBytes(s)); do b.Add(0); while (b.Count % 4 != 0); };
				text("/tuio/2Dcur");
				text("," + string.Concat(args.Select(a => a is int ? "i" : a is float ? "f" : "s")));
				foreach (object a in args)
					if (a is string) text((string)a); else b.AddRange((a is int ? BitConverter.GetBytes((int)a) : BitConverter.GetBytes((float)a)).Reverse());
				bundle.AddRange(BitConverter.GetBytes(b.Count).Reverse().Concat(b));
			}
			using (UdpClient udp = new UdpClient())
				udp.Send(bundle.ToArray(), bundle.Count, "127.0.0.1", 3333);
		}

		/// <summary>
		/// Runs frames until done: the game takes the touches in on its own thread, frame by frame.
		/// </summary>
		static void Await(Func<bool> done)
		{
			for (int i = 0; i < 400 && !done(); i++)
			{
				Thread.Sleep(5);
				Game.Send("wait 1");
			}
			Assert.True(done());
		}

		/// <summary>
		/// Whether this process holds the UDP port, so that touches reach this game and no other.
		/// </summary>
		static bool Holds(int port)
		{
			string[] sockets = File.ReadAllLines("/proc/net/udp").Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				.Where(f => f[1].EndsWith(":" + port.ToString("X4"))).Select(f => "socket:[" + f[9] + "]").ToArray();
			return Directory.GetFiles("/proc/self/fd").Any(fd => sockets.Contains(new FileInfo(fd).LinkTarget));
		}

		[Fact]
		public void OneFingerMovesTheCursorAndHoldsTheLeftButton()
		{
			Game.NewSkirmish();
			Assert.True(Holds(3333), "another game holds UDP port 3333: rerun");
			Tanarec.Instance.MultitouchOffset = Vector2.Zero;
			NoCrates();
			Squad squad = World.Instance.SquadListByCombatSide[0][0];
			Vector2 at = Tanarec.Instance.WorldToScreen(squad.Position);
			try
			{
				// The finger lands on a squad, which it grabs, and draws its path.
				Touch(at);
				Await(() => Tanarec.Instance.SquadSelect.SelectedSquad == squad);
				for (int i = 1; i <= 5; i++)
				{
					Vector2 to = at + new Vector2(0.01f * i, 0);
					Touch(to);
					Await(() => Tanarec.Instance.getMousePos(0) == to);
					Game.Send("wait 1");
				}
				Assert.True(squad.Movement.WaypointList.Count >= 4);
				Touch(null);
				Await(() => !Tanarec.Instance.getLMouseState());

				// F and T shift the touch offset left and up: a finger that far off grabs the squad.
				Game.Send("key F down\nwait 30\nkey F up\nkey T down\nwait 30\nkey T up");
				Vector2 offset = Tanarec.Instance.MultitouchOffset;
				Assert.True(offset.X < -0.03f && offset.Y < -0.03f);
				at = Tanarec.Instance.WorldToScreen(squad.Position);
				Touch(at - offset);
				Await(() => Tanarec.Instance.SquadSelect.SelectedSquad == squad);
				Point cursor = Find(Game.Send("wait 2"), "sprite Arrows/brush");
				Assert.Equal(at.X * 1024, cursor.X, 1.0);
				Assert.Equal((at.Y - 0.05f) * 768, cursor.Y, 1.0);
			}
			finally
			{
				Touch(null);
				Await(() => !Tanarec.Instance.getLMouseState());
				Tanarec.Instance.MultitouchOffset = Vector2.Zero;
			}
		}

		/// <summary>
		/// This game hosts; a Lidgren client, standing for the other game, returns each packet.
		/// </summary>
		sealed class Mirror : IDisposable
		{
			readonly NetClient client = new NetClient(new NetConfiguration("AutumnDynasty"));
			readonly NetBuffer buffer = new NetBuffer();
			NetMessageType type;

			public Mirror()
			{
				Game.NewSkirmish();
				NoCrates();
				Assert.Contains("Awaiting connection", Game.Send(Key("F1")));
				client.Connect(new IPEndPoint(IPAddress.Loopback, 4020));
				Assert.True(Shows(() => Game.Send("wait 1"), "A player has joined the battle."));
			}

			/// <summary>
			/// Sends back the packet of the order for the GUID, and waits until it is repeated.
			/// </summary>
			public void Echo(int guid, Action send, Func<bool> repeated = null)
			{
				Thread.Sleep(20);
				while (client.ReadMessage(buffer, out type)) { }
				send();
				byte[] packet = null;
				for (int i = 0; i < 400 && packet == null; i++)
					if (!client.ReadMessage(buffer, out type))
						Thread.Sleep(5);
					else if (BitConverter.ToInt32(buffer.Data, 4) == guid)
						packet = buffer.Data;
				Assert.NotNull(packet);
				NetBuffer back = new NetBuffer();
				back.Write(packet);
				client.SendMessage(back, NetChannel.ReliableInOrder1);
				for (int i = 0; i < 200 && repeated != null && !repeated(); i++)
					Game.Send("wait 1");
				Assert.True(repeated == null || repeated());
			}

			public void Dispose()
			{
				client.Shutdown("done");
				Tanarec.Instance.NetworkEnd();
			}
		}

		[Fact]
		public void SquadOrdersGoOutAndComeBack()
		{
			using (Mirror mirror = new Mirror())
			{
				// A red squad, whose position this game never sends by itself.
				Squad red = World.Instance.SquadListByCombatSide[1][0], blue = World.Instance.SquadListByCombatSide[0][0];
				Vector3 to = red.Position + new Vector3(20, 0, 0), waypoint = blue.Position + new Vector3(0, 0, 30), stop = blue.Position;
				mirror.Echo(red.GUID, () => SendPositionHP(red.GUID, to, 77), () => red.Life == 77);
				Assert.True(Vector3.Distance(to, red.Position) < 1);
				mirror.Echo(blue.GUID, () => SendCreateWaypoint(blue.GUID, waypoint), () => blue.Movement.Destination == waypoint);
				Assert.NotEmpty(blue.Movement.ArrowWaypointList.wayPoints);
				mirror.Echo(blue.GUID, () => SendClearWaypoints(blue.GUID, stop), () => blue.Movement.Destination == stop);
				Assert.Empty(blue.Movement.ArrowWaypointList.wayPoints);
				mirror.Echo(blue.GUID, () => SendSquadDestroyed(blue.GUID), () => !World.Instance.SquadList.Contains(blue));
			}
		}

		[Fact]
		public void FortAndWagonOrdersGoOutAndComeBack()
		{
			using (Mirror mirror = new Mirror())
			{
				Base fort = (Base)World.Instance.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, World.Instance.SquadListByCombatSide[0][0].Position + new Vector3(15, 0, 0), 0, 0);
				Game.Send("wait 1");
				Resource silos = fort.GetResourceSilos();
				silos.Production = 0;
				silos.Supply = 150;
				Construction works = (Construction)fort.GetBaseComponent(BaseComp.COMPONENT_Construction);
				mirror.Echo(fort.GUID, () => SendBaseConstructionOrder(fort.GUID, 1, (int)BaseComp.COMPONENT_Radar), () => works.BuildTime == 100);
				mirror.Echo(fort.GUID, () => SendCancelConstruction(fort.GUID), () => works.BuildTime == 0);
				mirror.Echo(fort.GUID, () => SendCreateWagon(fort.GUID), () => silos.Supply == 50);
				Wagon wagon = World.Instance.SquadList.OfType<Wagon>().OrderBy(w => Vector3.Distance(w.Position, fort.Position)).First();

				// An order whose GUID names another kind of squad here is ignored.
				mirror.Echo(wagon.GUID, () => SendCreateWagon(wagon.GUID));

				mirror.Echo(wagon.GUID, () => SendConstructBase(wagon.GUID, fort.Position + new Vector3(40, 0, 0)), () => wagon.Construction > 0);
				mirror.Echo(wagon.GUID, () => SendCancelConstructBase(wagon.GUID), () => wagon.Construction == 0);
				mirror.Echo(wagon.GUID, () => SendSetWagonDestination(wagon.GUID, fort.GUID), () => silos.Supply == 150);
				Assert.DoesNotContain(wagon, World.Instance.SquadList);
			}
		}

		[Fact]
		public void TouchUpdatesGiveSpeedsAccelerationAndState()
		{
			// From the path's last point: 0.3 across and 0.4 down in half a second.
			TuioCursor finger = new TuioCursor(new TuioTime(1000), 7, 0, 0.2f, 0.3f);
			finger.update(new TuioTime(1500), 0.5f, 0.7f);
			Assert.Equal(new[] { 0.6f, 0.8f, 1f, 2f }, new[] { finger.getXSpeed(), finger.getYSpeed(), finger.getMotionSpeed(), finger.getMotionAccel() }.Select(v => (float)Math.Round(v, 4)));
			Assert.Equal(TuioContainer.TUIO_ACCELERATING, finger.getTuioState());
			finger.stop(new TuioTime(2000));
			Assert.Equal(-2f, finger.getMotionAccel(), 4);
			Assert.True(finger.isMoving());
			finger.stop(new TuioTime(2250));
			Assert.Equal(TuioContainer.TUIO_STOPPED, finger.getTuioState());
			Assert.False(finger.isMoving());

			// Speeds sent by the tracker are taken as they came.
			finger.update(new TuioTime(2300), 0.1f, 0.9f, 0.3f, -0.4f, -1.5f);
			Assert.Equal(0.5f, finger.getMotionSpeed(), 4);
			Assert.Equal(TuioContainer.TUIO_DECELERATING, finger.getTuioState());

			finger.remove(new TuioTime(3000));
			Assert.Equal(TuioContainer.TUIO_REMOVED, finger.getTuioState());
			Assert.Equal(3000, finger.getTuioTime().getTotalMilliseconds());
			Assert.Equal(0.1f, finger.getX());
		}
	}
}
