// Stand-in of the game's server (not a rebuild of it): listens on 127.0.0.1, reads each request
// by its header and answers with the reply id one above the request id, laid out as
// LoginManager.PacketACK reads it, computed from the request and an in-memory record per user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServerStandIn
{
	/// <summary>What one connection knows: whose requests these are, and a checked receipt not yet used.</summary>
	public sealed class Session
	{
		public UserRecord User;
		public bool Receipt;
	}

	public sealed partial class GameServer
	{
		delegate void Handler(Session s, Req q, Reply w);

		readonly TcpListener listener;
		readonly Dictionary<ushort, Handler> handlers = new Dictionary<ushort, Handler>();
		readonly Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
		readonly List<TcpClient> clients = new List<TcpClient>();
		readonly object gate = new object();
		volatile bool stopped;

		/// <summary>Server-wide option, coupon and version values; a test may change them.</summary>
		public readonly Settings Settings = new Settings();

		public int Port { get; private set; }

		GameServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			MapLogin(); MapCurrency(); MapSocial(); MapItems(); MapPlay(); MapShop();
		}

		public static GameServer Start(int port = 0)
		{
			var server = new GameServer(port);
			server.listener.Start();
			server.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
			new Thread(server.Accept) { IsBackground = true, Name = "GameServer" }.Start();
			return server;
		}

		public void Stop()
		{
			stopped = true;
			listener.Stop();
			lock (clients)
			{
				foreach (TcpClient c in clients) c.Close();
				clients.Clear();
			}
		}

		/// <summary>The record of a user id, created with a new player's values if there is none.</summary>
		public UserRecord Record(string userId)
		{
			lock (gate)
			{
				UserRecord u;
				if (!users.TryGetValue(userId, out u)) users[userId] = u = new UserRecord(userId);
				return u;
			}
		}

		UserRecord Find(string userId)
		{
			UserRecord u;
			return userId != null && users.TryGetValue(userId, out u) ? u : null;
		}

		/// <summary>Now, as date fields carry it (cut to the field size).</summary>
		static string Stamp()
		{
			string t = DateTime.Now.ToString("yyyyMMddHHmmss");
			return t.Length > Wire.DateSize ? t.Substring(0, Wire.DateSize) : t;
		}

		static void Log(string text) { Console.WriteLine("[GameServer] " + text); }

		void On(Handler h, params ushort[] requestIds)
		{
			foreach (ushort id in requestIds) handlers[id] = h;
		}

		void Accept()
		{
			while (!stopped)
			{
				TcpClient c;
				try { c = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				lock (clients) clients.Add(c);
				new Thread(() => Serve(c)) { IsBackground = true, Name = "GameServer client" }.Start();
			}
		}

		void Serve(TcpClient c)
		{
			var s = new Session();
			try
			{
				NetworkStream stream = c.GetStream();
				byte[] head = new byte[LoginManager.HEADER_SIZE + LoginManager.HEADER_LENGTH];
				while (!stopped && Read(stream, head))
				{
					uint size = BitConverter.ToUInt32(head, 0);
					ushort id = BitConverter.ToUInt16(head, LoginManager.HEADER_SIZE);
					if (size > 1 << 20) { Log("request " + id + " claims " + size + " bytes; connection closed"); break; }
					byte[] body = new byte[size];
					if (!Read(stream, body)) { Log("request " + id + " cut short (" + size + " bytes announced); connection closed"); break; }
					byte[] reply = Handle(s, id, body);
					stream.Write(reply, 0, reply.Length);
				}
			}
			catch (Exception e)
			{
				if (!stopped && !(e is IOException)) Log("connection dropped: " + e.Message);
			}
			finally
			{
				lock (clients) clients.Remove(c);
				c.Close();
			}
		}

		static bool Read(Stream stream, byte[] buffer)
		{
			int done = 0;
			while (done < buffer.Length)
			{
				int n = stream.Read(buffer, done, buffer.Length - done);
				if (n <= 0) return false;
				done += n;
			}
			return true;
		}

		byte[] Handle(Session s, ushort id, byte[] body)
		{
			Handler h;
			if (!handlers.TryGetValue(id, out h))
			{
				Log("request " + id + " is unknown; answered with error 100");
				return Error("ER_" + id);
			}
			var w = new Reply((ushort)(id + 1));
			lock (gate)
			{
				try
				{
					h(s, new Req(id, body), w);
				}
				catch (Refused e)
				{
					Log("request " + id + " refused: " + e.Message);
					return Error(e.Message);
				}
				catch (Exception e)
				{
					Log("request " + id + " not served (" + e.Message + "); answered with a failure flag");
					w = new Reply((ushort)(id + 1)).Bool(false);
				}
			}
			return w.Packet();
		}

		/// <summary>Reply 100: a ushort length and a 20-byte message, "ER_n" for error n.</summary>
		static byte[] Error(string message)
		{
			return new Reply(100).U16(message.Length).Fixed(message, 20).Packet();
		}

		sealed class Refused : Exception
		{
			public Refused(string code) : base(code) { }
		}

		/// <summary>The connection's user; requests before the connect (or reconnect) cannot be served.</summary>
		static UserRecord User(Session s)
		{
			if (s.User == null) throw new InvalidOperationException("no user connected on this connection");
			return s.User;
		}
	}
}
