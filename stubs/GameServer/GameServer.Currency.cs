// Stand-in of the game's server: ruby, gold, wing, enchant and card counts. The client sends new
// totals (ruby, gold and wing XOR-coded, enchant and cards plain); the server keeps them, and adds
// the items of the gifts and coupons it hands out.
using Protocol;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		void MapCurrency()
		{
			On((s, q, w) => Set(s, w, q.U16(), q.U32(), q.U16(), null), 2060);
			On((s, q, w) => { UserRecord u = User(s); w.Bool(true).U16(Wire.RubyTo(u.Ruby)).U32(Wire.GoldTo(u.Gold)).U16(Wire.WingTo(u.Wing)); }, 2062);
			On((s, q, w) => Set(s, w, null, null, null, q.U16()), 2100);
			On((s, q, w) => Set(s, w, null, q.U32(), null, null), (ushort)eProtocol.PID_SET_GOLD_REQ);
			On((s, q, w) => Set(s, w, q.U16(), null, null, q.U16()), 2110);
			On((s, q, w) => Set(s, w, null, q.U32(), null, q.U16()), 2115);
			On((s, q, w) => Set(s, w, q.U16(), q.U32(), q.U16(), q.U16()), 2120);
			On((s, q, w) => Set(s, w, q.U16(), q.U32(), null, null), 2140);
			On((s, q, w) => Set(s, w, q.U16(), null, q.U16(), null), 2152);
			// SetRGWC: u16 type, then a count written as u32 or u16 (the declared size is 10 either way; the rest is zero).
			On((s, q, w) => { User(s).Counts[q.U16()] = q.U32(); w.Bool(true); }, 2130);
			On((s, q, w) => { User(s).Cards[q.U16()] = q.U16(); w.Bool(true); }, 2160);
			// BuyCard: the first card counts (size 10: four of them), then ruby.
			On((s, q, w) => { UserRecord u = User(s); for (int i = 0; q.Left > 2; i++) u.Cards[i] = q.U16(); Set(s, w, q.U16(), null, null, null); }, 2470);
			// BuyCard by type and AttendCard: one more card of the type, then ruby.
			On((s, q, w) => { User(s).Cards[q.U16()]++; Set(s, w, q.U16(), null, null, null); }, 2474, 2510);
		}

		/// <summary>Stores the given totals (coded ruby, gold and wing; plain enchant) and answers success.</summary>
		void Set(Session s, Reply w, ushort? ruby, uint? gold, ushort? wing, ushort? enchant)
		{
			UserRecord u = User(s);
			if (ruby.HasValue) u.Ruby = Wire.RubyFrom(ruby.Value);
			if (gold.HasValue) u.Gold = Wire.GoldFrom(gold.Value);
			if (wing.HasValue) u.Wing = Wire.WingFrom(wing.Value);
			if (enchant.HasValue) u.Enchant = enchant.Value;
			w.Bool(true);
		}

		/// <summary>Adds a gift's or coupon's item as LoginManager.AddItem pays it: 1 wing, 2 ruby, 3 gold, 4 dice, 5 enchant,
		/// 6-9 cards 0-3; the card codes 101-113 the same, 110-113 being cards 4-7.</summary>
		static void Credit(UserRecord u, int type, int count)
		{
			int t = type > 100 ? type - 100 : type;
			if (t == 1) u.Wing += count;
			else if (t == 2) u.Ruby += count;
			else if (t == 3) u.Gold += (uint)count;
			else if (t == 4) u.Dice += (ushort)count;
			else if (t == 5) u.Enchant += count;
			else if (t >= 6 && t <= (type > 100 ? 13 : 9)) u.Cards[t - 6] += (ushort)count;
		}
	}
}
