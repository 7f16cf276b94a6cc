// Stand-in of the game's server: wire helpers. Requests and replies are a little-endian header
// (uint body size, header not counted; ushort protocol id) and a body; text is UTF-8, ids and dates
// are fixed-size NUL-padded fields. Currency values are XOR-coded as LoginManager.GameEndAndGifts.cs codes them.
using System;
using System.IO;
using System.Text;

namespace GameServerStandIn
{
	/// <summary>Field sizes and XOR keys shared with the client (LoginManager).</summary>
	public static class Wire
	{
		public const int IdSize = LoginManager.USER_ID_SIZE;
		public const int DateSize = LoginManager.DATE_SIZE;          // also the hangar slot count
		public const int MapCount = LoginManager.MAP_INFO_COUNT;  // map entries
		public const uint GoldKey = LoginManager.m_nGoldKey, ScoreKey = LoginManager.m_nScoreKey;
		const ushort RubyIn = 0x1881, RubyOut = 0xD7BE, WingKey = 0x227D;

		// Client to server: the set* helpers send 0 for 0 and value ^ key otherwise.
		public static ushort RubyFrom(ushort v) { return v == 0 ? (ushort)0 : (ushort)(v ^ RubyIn); }
		public static ushort WingFrom(ushort v) { return v == 0 ? (ushort)0 : (ushort)(v ^ WingKey); }
		public static uint GoldFrom(uint v) { return v == 0 ? 0 : v ^ GoldKey; }
		public static uint ScoreFrom(uint v) { return v == 0 ? 0 : v ^ ScoreKey; }

		// Server to client: the get* helpers read wire 0 as "none", so a real 0 goes out as the key.
		public static ushort RubyTo(int v) { return (ushort)(v ^ RubyOut); }
		public static ushort WingTo(int v) { return (ushort)(v ^ WingKey); }
		public static uint GoldTo(uint v) { return v ^ GoldKey; }
		public static uint ScoreTo(uint v) { return v ^ ScoreKey; }
	}

	/// <summary>A request body being read.</summary>
	public sealed class Req
	{
		readonly BinaryReader r;
		public readonly ushort Id;
		public readonly int Size;
		public readonly byte[] Body;

		public Req(ushort id, byte[] body)
		{
			Id = id;
			Body = body;
			Size = body.Length;
			r = new BinaryReader(new MemoryStream(body));
		}

		public int Left { get { return Size - (int)r.BaseStream.Position; } }
		public bool Bool() { return r.ReadBoolean(); }
		public ushort U16() { return r.ReadUInt16(); }
		public short I16() { return r.ReadInt16(); }
		public uint U32() { return r.ReadUInt32(); }
		public int I32() { return r.ReadInt32(); }
		public ulong U64() { return r.ReadUInt64(); }
		public byte[] Bytes(int n) { return r.ReadBytes(n); }
		public ushort[] U16s(int n) { var a = new ushort[n]; for (int i = 0; i < n; i++) a[i] = U16(); return a; }
		public void Skip(int n) { r.BaseStream.Position += n; }
		public string Text(int n) { return Encoding.UTF8.GetString(r.ReadBytes(n)).TrimEnd('\0'); }
		/// <summary>A fixed-size id field, NUL padding dropped.</summary>
		public string UserId() { return Text(Wire.IdSize); }
		/// <summary>A ushort byte length, then the text.</summary>
		public string Str() { return Text(U16()); }
	}

	/// <summary>A reply being written; Packet() puts the header in front.</summary>
	public sealed class Reply
	{
		readonly MemoryStream ms = new MemoryStream();
		readonly BinaryWriter w;
		public ushort Id;

		public Reply(ushort id) { Id = id; w = new BinaryWriter(ms); }

		public Reply Bool(bool v) { w.Write(v); return this; }
		public Reply U16(int v) { w.Write((ushort)v); return this; }
		public Reply I16(int v) { w.Write((short)v); return this; }
		public Reply U32(uint v) { w.Write(v); return this; }
		public Reply I32(int v) { w.Write(v); return this; }
		public Reply Bytes(byte[] v) { w.Write(v); return this; }
		public Reply U16s(ushort[] v) { foreach (ushort x in v) w.Write(x); return this; }

		/// <summary>Text in exactly n bytes: cut or NUL-padded.</summary>
		public Reply Fixed(string v, int n)
		{
			byte[] b = new byte[n];
			byte[] s = Encoding.UTF8.GetBytes(v ?? "");
			Array.Copy(s, b, Math.Min(n, s.Length));
			w.Write(b);
			return this;
		}
		public Reply UserId(string id) { return Fixed(id, Wire.IdSize); }
		public Reply Date(string date) { return Fixed(date, Wire.DateSize); }
		/// <summary>A ushort (or short) byte length, then the text.</summary>
		public Reply Str(string v) { byte[] b = Encoding.UTF8.GetBytes(v ?? ""); w.Write((ushort)b.Length); w.Write(b); return this; }

		public byte[] Packet()
		{
			byte[] body = ms.ToArray();
			var o = new MemoryStream();
			var h = new BinaryWriter(o);
			h.Write((uint)body.Length);
			h.Write(Id);
			h.Write(body);
			return o.ToArray();
		}
	}
}
