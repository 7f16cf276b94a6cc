/*
 * Runs ClientSocket against a raw loopback TcpListener. A sent request must arrive byte for byte,
 * and replies written in arbitrary chunks must come back from TryReceive as whole packets, in
 * order. After the peer closes, CheckSocket must report the socket dead and Send must fail. Packet
 * builds the frames, and Within polls a condition for up to five seconds.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Network;
using Xunit;

public class ProtocolTests
{
	/// <summary>
	/// Frame layout: a 4-byte little-endian body length, a 2-byte little-endian protocol, then the
	/// body. Packet(2141, 1) gives 01 00 00 00 5D 08 01.
	/// </summary>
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
		// The condition is checked once more after the deadline, so a result that arrives during
		// the last sleep still counts.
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
			// The sleep gives the written bytes time to arrive before the queue is drained.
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
		// After the server side closes, CheckSocket must report false within five seconds, and
		// Send must then fail.
		Assert.True(Within(() => { socket.CheckSocket(result => alive = result); return !alive; }));
		Assert.False(socket.Send(request));
		socket.Close();
		listener.Stop();
	}
}
