// Stand-in for the TUIO client library's TuioClient: receives OSC over UDP on a port (single messages and #bundle,
// argument types s, i and f) and reads /tuio/2Dcur `alive`, `set` (session id, x, y, X, Y, m) and `fseq`. At each
// fseq it reports to its listeners, on its receive thread, the cursors gone (removeTuioCursor), new
// (addTuioCursor, with the lowest cursor id free) and changed (updateTuioCursor), then refresh. Not done:
// /tuio/2Dobj, 2Dblb and other profiles, the `source` command, frame-number ordering checks, OSC timetags and
// types other than s, i and f (a message with one is skipped). A port already in use prints a line and leaves the
// client unconnected.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TUIO
{
	public class TuioClient
	{
		readonly int port;
		readonly List<TuioListener> listeners = new List<TuioListener>();
		Socket socket;
		Thread thread;
		volatile bool connected;

		// Tracker state, touched only by the receive thread: cursors by session id, the latest alive list and the
		// set messages of the frame under way.
		readonly Dictionary<long, TuioCursor> cursors = new Dictionary<long, TuioCursor>();
		readonly List<long> alive = new List<long>();
		readonly Dictionary<long, float[]> sets = new Dictionary<long, float[]>();

		public TuioClient(int port) { this.port = port; }

		public void addTuioListener(TuioListener listener) { lock (listeners) listeners.Add(listener); }
		public void removeTuioListener(TuioListener listener) { lock (listeners) listeners.Remove(listener); }

		/// <summary>Listens on the port (any address) and starts the receive thread.</summary>
		public void connect()
		{
			if (connected)
				return;
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				s.Bind(new IPEndPoint(IPAddress.Any, port));
			}
			catch (SocketException e)
			{
				s.Close();
				Console.WriteLine("TUIO: cannot listen on UDP port " + port + ", multitouch is off: " + e.Message);
				return;
			}
			socket = s;
			connected = true;
			thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "TUIO receive" };
			thread.Start();
		}

		/// <summary>Closes the socket and waits for the receive thread to end.</summary>
		public void disconnect()
		{
			if (!connected)
				return;
			connected = false;
			socket.Close();
			if (thread != Thread.CurrentThread)
				thread.Join();
		}

		void ReceiveLoop()
		{
			byte[] buf = new byte[65536];
			while (connected)
			{
				int n;
				try { n = socket.Receive(buf); }
				catch (SocketException) { continue; }
				catch (ObjectDisposedException) { return; }

				List<KeyValuePair<string, List<object>>> messages = new List<KeyValuePair<string, List<object>>>();
				try { Parse(buf, 0, n, messages); }
				catch (FormatException) { }	// a malformed packet: keep what came before the fault
				foreach (KeyValuePair<string, List<object>> m in messages)
					if (m.Key == "/tuio/2Dcur" && m.Value.Count > 0)
						CursorMessage(m.Value);
			}
		}

		/// <summary>Adds the OSC messages in b[start..end) to the list, descending into bundles.</summary>
		static void Parse(byte[] b, int start, int end, List<KeyValuePair<string, List<object>>> messages)
		{
			int p = start;
			string address = ReadString(b, ref p, end);
			if (address == "#bundle")
			{
				p += 8;	// timetag
				while (p < end)
				{
					int size = ReadInt(b, ref p, end);
					if (size < 0 || p + size > end)
						throw new FormatException();
					Parse(b, p, p + size, messages);
					p += size;
				}
				return;
			}
			string tags = ReadString(b, ref p, end);
			if (!tags.StartsWith(","))
				return;
			List<object> args = new List<object>();
			foreach (char tag in tags.Substring(1))
			{
				if (tag == 'i')
					args.Add(ReadInt(b, ref p, end));
				else if (tag == 'f')
					args.Add(BitConverter.Int32BitsToSingle(ReadInt(b, ref p, end)));
				else if (tag == 's')
					args.Add(ReadString(b, ref p, end));
				else
					return;
			}
			messages.Add(new KeyValuePair<string, List<object>>(address, args));
		}

		/// <summary>A zero-terminated string padded to a multiple of four bytes.</summary>
		static string ReadString(byte[] b, ref int p, int end)
		{
			int zero = p < end ? Array.IndexOf(b, (byte)0, p, end - p) : -1;
			if (zero < 0)
				throw new FormatException();
			string s = Encoding.ASCII.GetString(b, p, zero - p);
			p = (zero + 4) & ~3;
			return s;
		}

		/// <summary>A big-endian 32-bit integer.</summary>
		static int ReadInt(byte[] b, ref int p, int end)
		{
			if (p + 4 > end)
				throw new FormatException();
			int v = BinaryPrimitives.ReadInt32BigEndian(new ReadOnlySpan<byte>(b, p, 4));
			p += 4;
			return v;
		}

		void CursorMessage(List<object> args)
		{
			string command = args[0] as string;
			if (command == "alive")
			{
				alive.Clear();
				foreach (object a in args.Skip(1))
					if (a is int)
						alive.Add((int)a);
			}
			else if (command == "set" && args.Count >= 7 && args[1] is int && args.Skip(2).Take(5).All(a => a is float))
				sets[(int)args[1]] = args.Skip(2).Take(5).Cast<float>().ToArray();
			else if (command == "fseq")
				EndFrame();
		}

		/// <summary>Reports what the frame changed: removals, then additions and updates in set order, then refresh.</summary>
		void EndFrame()
		{
			TuioTime now = TuioTime.getSessionTime();
			TuioListener[] targets;
			lock (listeners)
				targets = listeners.ToArray();

			foreach (long id in cursors.Keys.Where(id => !alive.Contains(id)).ToList())
			{
				TuioCursor gone = cursors[id];
				cursors.Remove(id);
				gone.remove(now);
				foreach (TuioListener l in targets)
					l.removeTuioCursor(gone);
			}

			foreach (KeyValuePair<long, float[]> s in sets)
			{
				if (!alive.Contains(s.Key))
					continue;
				float[] v = s.Value;
				TuioCursor c;
				if (!cursors.TryGetValue(s.Key, out c))
				{
					int free = 0;
					while (cursors.Values.Any(o => o.getCursorID() == free))
						free++;
					c = new TuioCursor(now, s.Key, free, v[0], v[1]);
					cursors.Add(s.Key, c);
					foreach (TuioListener l in targets)
						l.addTuioCursor(c);
				}
				else if (c.getX() != v[0] || c.getY() != v[1] || c.getXSpeed() != v[2] || c.getYSpeed() != v[3] || c.getMotionAccel() != v[4])
				{
					c.update(now, v[0], v[1], v[2], v[3], v[4]);
					foreach (TuioListener l in targets)
						l.updateTuioCursor(c);
				}
			}
			sets.Clear();

			foreach (TuioListener l in targets)
				l.refresh(now);
		}
	}
}
