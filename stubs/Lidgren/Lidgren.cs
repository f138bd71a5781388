// Stand-in for Lidgren.Network (generation 1) as src/NetworkLG.cs calls it: plain UDP datagrams on this machine.
// Every datagram starts with a kind byte: discovery request and answer, connect and disconnect carry the app
// identifier (checked on arrival); data carries its channel byte and then the message. A background thread
// queues what arrives and ReadMessage takes it off on the caller's thread. Not done: broadcast or discovery
// of other machines (requests go to 127.0.0.1 only), resends, ordering, fragmentation, timeouts, connect
// answers or status messages, statistics; channels are carried but not acted on (loopback drops nothing).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Lidgren.Network
{
	public enum NetMessageType { Data, ServerDiscovered }

	public enum NetChannel : byte { UnreliableInOrder1, ReliableInOrder1 }

	public class NetConfiguration
	{
		public NetConfiguration(string appIdentifier) { AppIdentifier = appIdentifier; }
		public string AppIdentifier { get; private set; }
		public int MaxConnections = 8;
		/// <summary>Port to listen on; 0 (a client's default) takes any free port.</summary>
		public int Port;
	}

	/// <summary>Message bytes. Data is the whole array; a received message fills it exactly.</summary>
	public class NetBuffer
	{
		internal byte[] data = new byte[0];
		internal int length;
		public byte[] Data { get { return data; } }
		public void Reset() { length = 0; }
		public void Write(byte[] bytes)
		{
			if (length + bytes.Length > data.Length)
				Array.Resize(ref data, Math.Max(length + bytes.Length, data.Length * 2));
			Buffer.BlockCopy(bytes, 0, data, length, bytes.Length);
			length += bytes.Length;
		}
	}

	/// <summary>A peer the server has accepted, known by its address.</summary>
	public class NetConnection
	{
		internal NetConnection(IPEndPoint endPoint) { RemoteEndpoint = endPoint; }
		public IPEndPoint RemoteEndpoint { get; private set; }
	}

	/// <summary>Socket, receive thread and incoming queue shared by server and client.</summary>
	public abstract class NetBase
	{
		internal const byte KindDiscover = 1, KindDiscovered = 2, KindConnect = 3, KindDisconnect = 4, KindData = 5;

		class Incoming { public NetMessageType type; public byte[] data; public IPEndPoint from; public NetConnection connection; }

		protected readonly NetConfiguration config;
		readonly Queue<Incoming> queue = new Queue<Incoming>();
		readonly byte[] appId;
		Socket socket;
		Thread thread;
		volatile bool closed;

		protected NetBase(NetConfiguration config)
		{
			this.config = config;
			appId = Encoding.UTF8.GetBytes(config.AppIdentifier ?? "");
		}

		public NetBuffer CreateBuffer() { return new NetBuffer(); }

		/// <summary>Binds to 127.0.0.1:port and starts the receive thread; a port in use prints a line and leaves
		/// this peer unbound (it then sends and receives nothing).</summary>
		protected void Bind(int port)
		{
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				s.Bind(new IPEndPoint(IPAddress.Loopback, port));
			}
			catch (SocketException e)
			{
				s.Close();
				Console.WriteLine("Lidgren.Network: cannot listen on UDP port " + port + ": " + e.Message);
				return;
			}
			socket = s;
			thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "Lidgren.Network receive" };
			thread.Start();
		}

		void ReceiveLoop()
		{
			byte[] buf = new byte[65536];
			while (!closed)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int n;
				try { n = socket.ReceiveFrom(buf, ref from); }
				catch (SocketException) { continue; }
				catch (ObjectDisposedException) { return; }
				if (n == 0)
					continue;
				IPEndPoint ep = (IPEndPoint)from;
				if (buf[0] == KindData)
				{
					if (n < 2)
						continue;
					byte[] data = new byte[n - 2];
					Buffer.BlockCopy(buf, 2, data, 0, data.Length);
					OnData(data, ep);
				}
				else if (n - 1 == appId.Length && new ReadOnlySpan<byte>(buf, 1, n - 1).SequenceEqual(appId))
					OnControl(buf[0], ep);
			}
		}

		/// <summary>A control datagram with this app's identifier arrived (on the receive thread).</summary>
		internal abstract void OnControl(byte kind, IPEndPoint from);
		/// <summary>A data datagram arrived (on the receive thread).</summary>
		internal abstract void OnData(byte[] data, IPEndPoint from);

		internal void Enqueue(NetMessageType type, byte[] data, IPEndPoint from, NetConnection connection)
		{
			lock (queue)
			{
				queue.Enqueue(new Incoming { type = type, data = data, from = from, connection = connection });
				Monitor.PulseAll(queue);
			}
		}

		/// <summary>Waits up to the given time until a message of this type is queued.</summary>
		internal void WaitFor(NetMessageType type, int milliseconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			lock (queue)
			{
				while (true)
				{
					foreach (Incoming m in queue)
						if (m.type == type)
							return;
					int left = milliseconds - (int)watch.ElapsedMilliseconds;
					if (left <= 0 || !Monitor.Wait(queue, left))
						return;
				}
			}
		}

		internal bool Dequeue(NetBuffer buffer, out NetMessageType type, out IPEndPoint from, out NetConnection connection)
		{
			Incoming m = null;
			lock (queue)
			{
				if (queue.Count > 0)
					m = queue.Dequeue();
			}
			if (m == null)
			{
				type = NetMessageType.Data;
				from = null;
				connection = null;
				return false;
			}
			buffer.data = m.data;
			buffer.length = m.data.Length;
			type = m.type;
			from = m.from;
			connection = m.connection;
			return true;
		}

		internal void SendControl(byte kind, IPEndPoint to)
		{
			byte[] d = new byte[1 + appId.Length];
			d[0] = kind;
			appId.CopyTo(d, 1);
			SendRaw(d, to);
		}

		internal void SendData(NetBuffer buffer, NetChannel channel, IPEndPoint to)
		{
			byte[] d = new byte[2 + buffer.length];
			d[0] = KindData;
			d[1] = (byte)channel;
			Buffer.BlockCopy(buffer.data, 0, d, 2, buffer.length);
			SendRaw(d, to);
		}

		void SendRaw(byte[] d, IPEndPoint to)
		{
			if (socket != null && !closed)
				socket.SendTo(d, to);
		}

		/// <summary>Closes the socket and stops the receive thread; the subclass says goodbye first.</summary>
		protected void Close()
		{
			if (socket == null || closed)
				return;
			closed = true;
			socket.Close();
			if (thread != Thread.CurrentThread)
				thread.Join();
		}
	}

	public class NetServer : NetBase
	{
		readonly List<NetConnection> connections = new List<NetConnection>();

		public NetServer(NetConfiguration config) : base(config) { }

		/// <summary>Listens on config.Port; if it is in use, prints a line and accepts nobody.</summary>
		public void Start() { Bind(config.Port); }

		/// <summary>A copy of the accepted connections.</summary>
		public IList<NetConnection> Connections
		{
			get { lock (connections) return connections.ToArray(); }
		}

		NetConnection Find(IPEndPoint ep)
		{
			foreach (NetConnection c in connections)
				if (c.RemoteEndpoint.Equals(ep))
					return c;
			return null;
		}

		internal override void OnControl(byte kind, IPEndPoint from)
		{
			if (kind == KindDiscover)
				SendControl(KindDiscovered, from);
			else if (kind == KindConnect || kind == KindDisconnect)
			{
				lock (connections)
				{
					NetConnection c = Find(from);
					if (kind == KindConnect && c == null && connections.Count < config.MaxConnections)
						connections.Add(new NetConnection(from));
					else if (kind == KindDisconnect && c != null)
						connections.Remove(c);
				}
			}
		}

		internal override void OnData(byte[] data, IPEndPoint from)
		{
			NetConnection c;
			lock (connections)
				c = Find(from);
			if (c != null)
				Enqueue(NetMessageType.Data, data, from, c);
		}

		public bool ReadMessage(NetBuffer buffer, out NetMessageType type, out NetConnection sender)
		{
			IPEndPoint from;
			return Dequeue(buffer, out type, out from, out sender);
		}

		public void SendMessage(NetBuffer buffer, NetConnection connection, NetChannel channel)
		{
			SendData(buffer, channel, connection.RemoteEndpoint);
		}

		/// <summary>Tells every connection goodbye, then closes.</summary>
		public void Shutdown(string reason)
		{
			foreach (NetConnection c in Connections)
				SendControl(KindDisconnect, c.RemoteEndpoint);
			lock (connections)
				connections.Clear();
			Close();
		}
	}

	public class NetClient : NetBase
	{
		volatile IPEndPoint server;

		/// <summary>Binds at once (to config.Port, by default any free port) so that discovery can be answered.</summary>
		public NetClient(NetConfiguration config) : base(config) { Bind(config.Port); }

		/// <summary>Asks 127.0.0.1:port (only) for a server and waits up to half a second for its answer.</summary>
		public void DiscoverLocalServers(int port)
		{
			SendControl(KindDiscover, new IPEndPoint(IPAddress.Loopback, port));
			WaitFor(NetMessageType.ServerDiscovered, 500);
		}

		public void Connect(IPEndPoint endPoint)
		{
			server = endPoint;
			SendControl(KindConnect, endPoint);
		}

		internal override void OnControl(byte kind, IPEndPoint from)
		{
			if (kind == KindDiscovered)
				Enqueue(NetMessageType.ServerDiscovered, new byte[0], from, null);
			else if (kind == KindDisconnect && from.Equals(server))
				server = null;
		}

		internal override void OnData(byte[] data, IPEndPoint from)
		{
			if (from.Equals(server))
				Enqueue(NetMessageType.Data, data, from, null);
		}

		public bool ReadMessage(NetBuffer buffer, out NetMessageType type)
		{
			IPEndPoint from;
			return ReadMessage(buffer, out type, out from);
		}

		public bool ReadMessage(NetBuffer buffer, out NetMessageType type, out IPEndPoint sender)
		{
			NetConnection c;
			return Dequeue(buffer, out type, out sender, out c);
		}

		public void SendMessage(NetBuffer buffer, NetChannel channel)
		{
			IPEndPoint to = server;
			if (to != null)
				SendData(buffer, channel, to);
		}

		/// <summary>Tells the server goodbye, then closes.</summary>
		public void Shutdown(string reason)
		{
			IPEndPoint to = server;
			if (to != null)
				SendControl(KindDisconnect, to);
			server = null;
			Close();
		}
	}
}
