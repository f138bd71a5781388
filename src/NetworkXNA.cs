/*
 * Runs a two-player System Link game through XNA's NetworkSession and hands its traffic to
 * Tanarec.Instance. Init adds the gamer services component, then SessionCreate or SessionJoin
 * opens the single session held in networkSession. Update pumps that session on each call and
 * forwards remote packets, Send broadcasts a stream, and SessionEnd closes it. Gamer join and
 * leave events are passed on to Tanarec as they arrive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Lidgren.Network;

namespace MIRELIX
{
	class NetworkXNA : NetworkPlugin
	{
		private NetworkSession networkSession = null;
		private PacketReader packetReader = new PacketReader();

		public NetworkXNA()
		{
		}

		/// <summary>
		/// Gamer services must be running before a session can be created, found or joined; if
		/// adding the component throws, the error is logged and false is returned.
		/// </summary>
		public bool Init()
		{
			try
			{
				Global.Game.Components.Add(new GamerServicesComponent(Global.Game));
				return true;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Gamer services not available! Unable to use network");
				Console.Error.WriteLine(ex);
			}

			return false;
		}

		public bool SessionCreate()
		{
			// Only one session at a time: a second create is refused.
			if (networkSession != null)
				return false;

			int maxGamers = 2;
			int privateGamerSlots = 0;
			int maxLocalGamers = 1;
			NetworkSessionProperties props = new NetworkSessionProperties();

			try
			{
				networkSession = NetworkSession.Create(NetworkSessionType.SystemLink, maxLocalGamers, maxGamers, privateGamerSlots, props);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Gamer services not available");
				Console.Error.WriteLine(ex);
				return false;
			}

			networkSession.AllowJoinInProgress = true;

			networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(PlayerConnected);
			networkSession.GamerLeft   += new EventHandler<GamerLeftEventArgs>(PlayerDisconnected);
	
			Console.Error.WriteLine("Game session created.");

			return true;
		}

		public bool SessionEnd()
		{
			if (networkSession == null)
				return false;

			// Only the host of a game in play can end it. Update runs once after that, then the
			// session is disposed and the reference dropped.
			if (networkSession.IsHost && networkSession.SessionState == NetworkSessionState.Playing)
				networkSession.EndGame();
			networkSession.Update();

			networkSession.Dispose();
			networkSession = null;

			return true;
		}

		public bool SessionJoin()
		{
			AvailableNetworkSessionCollection availableSessions;

			try
			{
				// Searches System Link for one local gamer and joins the first result; the
				// collection is disposed in the finally block and in the empty branch, so it is
				// released on every path.
				availableSessions = NetworkSession.Find(NetworkSessionType.SystemLink, 1, null);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Gamer services not available");
				Console.Error.WriteLine(ex);
				return false;
			}
			
			if (availableSessions.Count > 0)
			{
				NetworkSession session;
				try
				{
					session = NetworkSession.Join(availableSessions[0]);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("Unable to join the game session");
					Console.Error.WriteLine(ex);
					return false;
				}
				finally
				{
					availableSessions.Dispose();
				}
				networkSession = session;

				networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(PlayerConnected);
				networkSession.GamerLeft   += new EventHandler<GamerLeftEventArgs>(PlayerDisconnected);
				
				Console.Error.WriteLine("Game session found and joined.");
				return true;
			}
			else
			{
				availableSessions.Dispose();
				Console.Error.WriteLine("No game session found");
			}

			return false;
		}

		public void Update()
		{
			if (networkSession != null)
			{
				networkSession.Update();

				foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
				{
					// Keep reading as long as incoming packets are available.
					while (gamer.IsDataAvailable)
					{
						NetworkGamer sender;

						// Read a single network packet.
						gamer.ReceiveData(packetReader, out sender);
						// Packets from local gamers are skipped, so this machine's own broadcasts
						// are not handled a second time.
						if (!sender.IsLocal)
						{
							Tanarec.Instance.NetworkRecv(packetReader.BaseStream);

						}
					}
				}
			}
		}

		private void PlayerConnected(object sender, GamerJoinedEventArgs e)
		{
			Tanarec.Instance.Network_GamerJoined();
		}

		private void PlayerDisconnected(object sender, GamerLeftEventArgs e)
		{
			Tanarec.Instance.Network_GamerLeft();
		}

		/// <summary>
		/// Does nothing when there is no session. Unreliable sends keep their order but may be
		/// dropped.
		/// </summary>
		public void Send(System.IO.MemoryStream packet, bool reliable)
		{
			SendDataOptions sendOptions;

			if (networkSession == null)
				return;

			if (reliable)
				sendOptions = SendDataOptions.ReliableInOrder;
			else
				sendOptions = SendDataOptions.InOrder;

			PacketWriter writer = new PacketWriter((int)packet.Length);
			// GetBuffer can return an array larger than the data written, so only Length bytes are
			// copied.
			writer.Write(packet.GetBuffer(), 0, (int)packet.Length);

			foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
			{
				// Send the data to everyone in the session.
				gamer.SendData(writer, sendOptions);
			}
		}

		/// <summary>
		/// True from a successful create or join until SessionEnd.
		/// </summary>
		public bool hasActiveSession()
		{
			return networkSession != null;
		}

	}

}
