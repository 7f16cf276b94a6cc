using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Network
{
	/// <summary>
	/// One TCP connection to the game server. A background thread reads whole replies, each a
	/// little-endian uint body size, a ushort protocol id and then the body, and queues every reply
	/// with its header. The owner takes them with TryReceive on its own thread.
	/// </summary>
	public class ClientSocket
	{
		const int HEADER_BYTES = 6;

		TcpClient m_Client;
		NetworkStream m_Stream;
		volatile bool m_bConnected;
		readonly ConcurrentQueue<byte[]> m_Received = new ConcurrentQueue<byte[]>();

		public bool isConnected { get { return m_bConnected; } }

		/// <summary>Connects, blocking until the server accepts or refuses; true once connected.</summary>
		public bool Connect(string _host, int _port)
		{
			Close();
			TcpClient client = new TcpClient();
			try
			{
				client.Connect(_host, _port);
			}
			catch (SocketException)
			{
				client.Close();
				return false;
			}
			client.NoDelay = true;
			m_Client = client;
			m_Stream = client.GetStream();
			m_bConnected = true;
			Thread reader = new Thread(ReadLoop);
			reader.IsBackground = true;
			reader.Start(m_Stream);
			return true;
		}

		/// <summary>Writes one whole packet; false when there is no live connection.</summary>
		public bool Send(byte[] _packet)
		{
			NetworkStream stream = m_Stream;
			if (!m_bConnected || stream == null)
				return false;
			try
			{
				stream.Write(_packet, 0, _packet.Length);
				return true;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				m_bConnected = false;
				return false;
			}
		}

		public bool TryReceive(out byte[] _packet)
		{
			return m_Received.TryDequeue(out _packet);
		}

		/// <summary>Answers whether the connection is still open (the reader sees the server close it).</summary>
		public void CheckSocket(Action<bool> _callback)
		{
			_callback(m_bConnected);
		}

		public void Close()
		{
			m_bConnected = false;
			if (m_Client != null)
				m_Client.Close();
			m_Client = null;
			m_Stream = null;
		}

		void ReadLoop(object _stream)
		{
			NetworkStream stream = (NetworkStream)_stream;
			byte[] header = new byte[HEADER_BYTES];
			try
			{
				while (ReadFull(stream, header, 0, HEADER_BYTES))
				{
					uint size = BinaryPrimitives.ReadUInt32LittleEndian(header);
					byte[] packet = new byte[HEADER_BYTES + size];
					Buffer.BlockCopy(header, 0, packet, 0, HEADER_BYTES);
					if (!ReadFull(stream, packet, HEADER_BYTES, (int)size))
						break;
					m_Received.Enqueue(packet);
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
			if (stream == m_Stream)
				m_bConnected = false;
		}

		static bool ReadFull(NetworkStream _stream, byte[] _buffer, int _offset, int _count)
		{
			while (_count > 0)
			{
				int read = _stream.Read(_buffer, _offset, _count);
				if (read == 0)
					return false;
				_offset += read;
				_count -= read;
			}
			return true;
		}
	}
}
