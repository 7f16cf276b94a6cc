using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Network;
using Protocol;
using Xunit;

public class ProtocolTests
{
	static byte[] Packet(ushort protocol, params byte[] body)
	{
		byte[] packet = new byte[6 + body.Length];
		BinaryPrimitives.WriteUInt32LittleEndian(packet, (uint)body.Length);
		BinaryPrimitives.WriteUInt16LittleEndian(packet.AsSpan(4), protocol);
		body.CopyTo(packet, 6);
		return packet;
	}

	static bool Within(Func<bool> done)
	{
		DateTime until = DateTime.UtcNow.AddSeconds(5);
		while (!done() && DateTime.UtcNow < until)
			Thread.Sleep(1);
		return done();
	}

	[Fact]
	public void SocketQueuesWholeRepliesFromSplitAndJoinedWrites()
	{
		UnityEngine.FrameLoop.Reset();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		ClientSocket socket = new ClientSocket();
		Assert.True(socket.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
		using TcpClient server = listener.AcceptTcpClient();
		NetworkStream stream = server.GetStream();

		byte[] request = Packet(2140, 1, 2, 3, 4, 5, 6);
		Assert.True(socket.Send(request));
		byte[] seen = new byte[request.Length];
		for (int n = 0; n < seen.Length; )
			n += stream.Read(seen, n, seen.Length - n);
		Assert.Equal(request, seen);

		byte[] a = Packet(2141, 1);
		byte[] b = Packet(1441, Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
		byte[] c = Packet(2021);
		byte[] all = a.Concat(b).Concat(c).ToArray();
		// Split inside a's header, then inside b's body; b's tail and c arrive joined.
		int[] cuts = { 0, 3, a.Length + 40, all.Length };
		List<byte[]> got = new List<byte[]>();
		for (int i = 1; i < cuts.Length; i++)
		{
			stream.Write(all, cuts[i - 1], cuts[i] - cuts[i - 1]);
			Thread.Sleep(30);
			while (socket.TryReceive(out byte[] packet))
				got.Add(packet);
			if (i == 1)
				Assert.Empty(got);
		}
		Assert.True(Within(() => { while (socket.TryReceive(out byte[] p)) got.Add(p); return got.Count >= 3; }));
		Assert.Equal(new[] { a, b, c }, got);

		bool alive = false;
		socket.CheckSocket(result => alive = result);
		Assert.True(alive);
		server.Close();
		Assert.True(Within(() => { socket.CheckSocket(result => alive = result); return !alive; }));
		Assert.False(socket.Send(request));
		socket.Close();
		listener.Stop();
	}

	[Fact]
	public void EveryRequestIdIsAnsweredByTheIdAboveIt()
	{
		UnityEngine.FrameLoop.Reset();
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.slnx")))
			dir = Path.GetDirectoryName(dir);
		string src = Path.Combine(dir, "src");
		string packetAck = File.ReadAllText(Path.Combine(src, "LoginManager.cs"));
		HashSet<int> handled = new HashSet<int>(Regex.Matches(packetAck, @"header\.protocol == (\d+)").Select(m => int.Parse(m.Groups[1].Value)));
		Match range = Regex.Match(packetAck, @"header\.protocol >= (\d+) && header\.protocol < (\d+)");
		for (int id = int.Parse(range.Groups[1].Value); id < int.Parse(range.Groups[2].Value); id++)
			handled.Add(id);

		List<(string name, int id)> named = new List<(string, int)>();
		foreach (Type t in new[] { typeof(eProtocol), typeof(PGAMEPRO), typeof(PROTOCOL_DEFINE) })
			foreach (object v in Enum.GetValues(t))
				if (!v.ToString().EndsWith("_ACK"))
					named.Add((v.ToString(), Convert.ToInt32(v)));
		Assert.Equal(named.Count, named.Select(r => r.id).Distinct().Count());

		List<(string name, int id)> requests = new List<(string, int)>(named);
		foreach (string file in Directory.GetFiles(src, "LoginManager*.cs"))
			foreach (Match m in Regex.Matches(File.ReadAllText(file), @"\.protocol = (\d+);"))
				requests.Add((Path.GetFileName(file), int.Parse(m.Groups[1].Value)));
		Assert.DoesNotContain(requests, r => !handled.Contains(r.id + 1));
		Assert.Equal((int)eProtocol.PID_GAMESTARTA2_REQ + 1, (int)eProtocol.PID_GAMESTARTA2_ACK);
	}
}
