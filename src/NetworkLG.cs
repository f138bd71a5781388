using System;
using System.Linq;
using System.Net;
using System.IO;

using Lidgren.Network;

namespace MIRELIX
{	
	/// <summary>
	/// Lidgren-based plugin: one NetServer or one NetClient at a time, chosen by isServer, with one
	/// read buffer and one send buffer reused across calls.
	/// </summary>
	class NetworkLG : NetworkPlugin
	{
		/**
		 * Buffer for incoming messages.
		 */
		private NetBuffer readBuffer = null;

		/**
		 * Buffer for outgoing messages.
		 */
		private NetBuffer sendBuffer = null;

		/**
		 * Initializes the network.
		 */
		public bool Init()
		{
			// And that is all.
			return true;
		}

		public bool SessionCreate()
		{
			// Only one session at a time; a second create or join fails until SessionEnd.
			if (hasNetwork)
				return false;

			// Setup configuration.
			NetConfiguration netconfig = new NetConfiguration(app_constant);
			netconfig.MaxConnections = max_connections;
			netconfig.Port = port;

			// Server based stuff ahoy.
			NetServer netserver = new NetServer(netconfig);
			netserver.Start();

			// Create the buffer.
			readBuffer = netserver.CreateBuffer();
			sendBuffer = netserver.CreateBuffer();

			// Register as server.
			hasNetwork = true;
			isServer = true;
			this.netserver = netserver;

			// Success
			return true;
		}

		/// <summary>
		/// Ends the session. The old server or client object is kept, and a later create or join
		/// replaces it.
		/// </summary>
		public bool SessionEnd()
		{
			// This won't do when we don't have network.
			if (!hasNetwork)
				return false;

			// Shut down whichever side we are.
			if (isServer)
			{
				netserver.Shutdown("SessionEnd");
			}
			else
			{
				netclient.Shutdown("SessionEnd");
			}

			// Success.
			hasNetwork = false;
			lastConnectionCount = 0;
			return true;
		}

		public bool SessionJoin()
		{
			if (hasNetwork)
				return false;

			try
			{
				// Create the configuration object.
				NetConfiguration netconfig = new NetConfiguration(app_constant);

				// Client based stuff ahoy.
				NetClient netclient = new NetClient(netconfig);
				// Discovery sends a broadcast and the reply comes later, so this single read right
				// after usually finds nothing and the join fails; callers have to retry.
				netclient.DiscoverLocalServers(port);

				// Create the buffer.
				readBuffer = netclient.CreateBuffer();

				// Check if a server responded.
				NetMessageType messagetype;
				IPEndPoint ipendpoint;
				// Only the first message is checked; any other type means failure.
				if (netclient.ReadMessage(readBuffer, out messagetype, out ipendpoint))
				{
					if (messagetype == NetMessageType.ServerDiscovered)
					{
						// Connect and cache the result.
						netclient.Connect(ipendpoint);
						sendBuffer = netclient.CreateBuffer();

						isServer = false;
						this.netclient = netclient;
						hasNetwork = true;

						// Awwww yeah we got connected...
						return true;
					}
				}
				// No server answered: close this client, so a retry does not leave its socket open.
				netclient.Shutdown("SessionJoin");
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e);
			}

			// Failure
			return false;
		}
		
		public bool hasActiveSession()
		{
			return hasNetwork;
		}

		public void Update()
		{
			// We need network now.
			if (!hasNetwork)
				return;

			// Data read moment!
			NetMessageType messagetype;
			NetConnection sender;
			bool noMoreMessages = false;
			bool msgResult;

			// Parse all incoming messages.
			while (!noMoreMessages)
			{
				if (isServer)
				{
					msgResult = netserver.ReadMessage(readBuffer, out messagetype, out sender);
				}
				else
				{
					msgResult = netclient.ReadMessage(readBuffer, out messagetype);
				}

				if (msgResult)
				{
					switch (messagetype)
					{
						// Data for processing.
						case NetMessageType.Data:
							// Data is the whole buffer array, which can be longer than the
							// message, so the receiver must take its length from the content.
							Tanarec.Instance.NetworkRecv(new MemoryStream(readBuffer.Data));
							break;


						// Other message types are ignored.
						default:
							break;
					}
				}
				else
				{
					noMoreMessages = true;
				}
			}
			
			// Report players joining or leaving when the connection count changes.
			if (isServer)
			{
				// Joins and leaves are found by comparing counts once per update, so a join and a
				// leave in the same update cancel out and neither is reported.
				int connectionCount = netserver.Connections.Count();
				if (connectionCount != lastConnectionCount)
				{
					if (connectionCount > lastConnectionCount)
						
						Tanarec.Instance.Network_GamerJoined();
					
					else
						Tanarec.Instance.Network_GamerLeft();

					lastConnectionCount = connectionCount;
				}
			}
		}

		public void Send(MemoryStream packet, bool reliable)
		{
			// Can't send if we don't have a network.
			if (!hasNetwork)
				return;

			// Fill the buffer.
			sendBuffer.Reset();
			// GetBuffer gives the stream's full internal array, including unused bytes past its
			// Length, so extra bytes can be sent.
			sendBuffer.Write(packet.GetBuffer());

			// We have our send stragedy.
			NetChannel sendChannel;
			// Reliable messages stay in order and are resent; unreliable ones can drop but never
			// arrive out of order.
			if (reliable)
				 sendChannel = NetChannel.ReliableInOrder1;
			else
				 sendChannel = NetChannel.UnreliableInOrder1;

			// Done, send out the impeccable packet.
			if (isServer)
			{
				// The server sends every message to all connections; clients talk only to the
				// server.
				foreach (NetConnection sendConnection in netserver.Connections)
				{
					netserver.SendMessage(sendBuffer, sendConnection, sendChannel);
				}
			}
			else
			{
				netclient.SendMessage(sendBuffer, sendChannel);
			}
		}


		/**
		 * Basic requirements for the network.
		 */
		private int port = 4020;
		private int max_connections = 8;
		/// <summary>
		/// Both sides must use the same app identifier and port to find each other.
		/// </summary>
		private string app_constant = "AutumnDynasty";
	
		/**
		 * Internal flags for marking network state.
		 */
		private bool hasNetwork = false;
		private bool isServer = false;

		/**
		 * Network references 'em refs.
		 */
		NetServer netserver = null;
		NetClient netclient = null;
		int lastConnectionCount = 0;
	}
}
