// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net: System Link and Xbox LIVE are not rebuilt. NetworkSession.Create,
// Find and Join throw GamerServicesNotAvailableException, as XNA does where the service is missing; the other types
// exist with the members src/NetworkXNA.cs calls, and no session is ever made.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
	public sealed class NetworkSession : IDisposable
	{
		NetworkSession() { LocalGamers = new ReadOnlyCollection<LocalNetworkGamer>(new LocalNetworkGamer[0]); }

		public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
		{
			throw new GamerServicesNotAvailableException();
		}

		public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
		{
			throw new GamerServicesNotAvailableException();
		}

		public static NetworkSession Join(AvailableNetworkSession availableSession) { throw new GamerServicesNotAvailableException(); }

		public bool AllowJoinInProgress { get; set; }
		public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; private set; }
		/// <summary>
		/// Handlers added to GamerJoined and GamerLeft are dropped and never raised, unlike XNA,
		/// which raises them as gamers join or leave.
		/// </summary>
		public event EventHandler<GamerJoinedEventArgs> GamerJoined { add { } remove { } }
		public event EventHandler<GamerLeftEventArgs> GamerLeft { add { } remove { } }
		public bool IsHost { get; private set; }
		public NetworkSessionState SessionState { get; private set; }
		public void EndGame() { }
		public void Update() { }
		public void Dispose() { }
	}

	public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

	public enum NetworkSessionState { Lobby, Playing, Ended }

	public class NetworkSessionProperties { }

	public sealed class AvailableNetworkSession { AvailableNetworkSession() { } }

	public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
	{
		AvailableNetworkSessionCollection() : base(new List<AvailableNetworkSession>()) { }
		public void Dispose() { }
	}

	public class NetworkGamer
	{
		internal NetworkGamer() { }
		public bool IsLocal { get { return this is LocalNetworkGamer; } }
	}

	public sealed class LocalNetworkGamer : NetworkGamer
	{
		LocalNetworkGamer() { }
		/// <summary>
		/// Unlike XNA, no data ever moves: IsDataAvailable is always false, ReceiveData gives 0
		/// bytes and a null sender, and SendData sends nothing.
		/// </summary>
		public bool IsDataAvailable { get { return false; } }
		public int ReceiveData(PacketReader data, out NetworkGamer sender) { sender = null; return 0; }
		public void SendData(PacketWriter data, SendDataOptions options) { }
	}

	public class GamerJoinedEventArgs : EventArgs { public NetworkGamer Gamer { get; internal set; } }
	public class GamerLeftEventArgs : EventArgs { public NetworkGamer Gamer { get; internal set; } }

	[Flags] public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3 }

	public class PacketReader : BinaryReader
	{
		public PacketReader() : base(new MemoryStream()) { }
	}

	public class PacketWriter : BinaryWriter
	{
		public PacketWriter() : this(0) { }
		public PacketWriter(int capacity) : base(new MemoryStream(capacity)) { }
	}
}
