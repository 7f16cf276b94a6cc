// Stand-in of the game's server: purchases and receipts, banner, coupons, option data (card
// prices, free-gift and ad limits), reward ads and the promotion. A purchase counts as paid only
// with a receipt (checked first, or in the request) of an order the billing stand-in was paid for.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Protocol;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		void MapShop()
		{
			On((s, q, w) => { s.Receipt = PaidReceipt(q.Text(q.I16())); w.Bool(true).I16(s.Receipt ? 1 : 0); }, (ushort)eProtocol.ePROTOCOL_VERFY_RECEIPT);
			On(Purchase, (ushort)eProtocol.ePROTOCOL_PAY_PURCHASE_REQ);
			On(GuestPurchase, (ushort)eProtocol.ePROTOCOL_PAY_PURCHASE_GUEST_REQ);
			On(ReceiptPurchase, (ushort)eProtocol.ePROTOCOL_GIFT_BOX_PURCHASE_REQ, (ushort)eProtocol.ePROTOCOL_PACKAGE_PURCHASE_REQ);
			On((s, q, w) => { User(s).LegendGifts.Add(q.I16()); w.Bool(true); }, (ushort)eProtocol.ePROTOCOL_PAY_LEGENDGIFT);

			On((s, q, w) => w.Bool(true).Bool(User(s).ShowBanner), (ushort)PGAMEPRO.PRO_BANNERINFO_REQ);
			On((s, q, w) => { User(s).ShowBanner = q.Bool(); w.Bool(true); }, (ushort)PGAMEPRO.PRO_BANNERINFO_SET);
			On((s, q, w) => w.Bool(true).Bool(Settings.CouponEvent), (ushort)PGAMEPRO.PRO_PENALTY_GETCOUPON);
			On(Coupon, (ushort)PGAMEPRO.PRO_EQUIP_SENDCOUPON);
			On(Options, (ushort)PGAMEPRO.PRO_OPTIONDATA_GET, (ushort)PGAMEPRO.PRO_OPTIONDATA_GET1);
			On((s, q, w) => { UserRecord u = User(s); bool ok = u.AdsToday < Settings.AdMaxCount; if (ok) u.AdsToday++; w.Bool(ok); }, (ushort)PGAMEPRO.PRO_OPTIONDATA_SEND);
			On((s, q, w) => { UserRecord u = User(s); u.Ruby = Wire.RubyFrom(q.U16()); w.Bool(true).Bool(u.Promotion); u.Promotion = true; },
				(ushort)PROTOCOL_DEFINE.PROTOCOL_UPDATE_PROMOTION_STATE);
		}

		/// <summary>type, count, ruby, gold, wing (the client's totals, the pack added). Paid only after a receipt check on this
		/// connection; the reply's flag is true for the user's first paid purchase, for which the client adds a ruby pack
		/// (InApp_Ruby_02-06) once more as the in-app event bonus: the record adds it too, as the rise over its old ruby.</summary>
		void Purchase(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort type = q.U16();
			q.U16();
			bool first = s.Receipt && !u.Purchased;
			u.Purchased |= s.Receipt;
			s.Receipt = false;
			int before = u.Ruby;
			Set(s, w, q.U16(), q.U32(), q.U16(), null);
			if (first && type >= (ushort)eItemCode.InApp_Ruby_02 && type <= (ushort)eItemCode.InApp_Ruby_06) u.Ruby += u.Ruby - before;
			w.U16(type).Bool(first);
		}

		/// <summary>The purchases reported without a login, as their requests name them (the id is the device's offline one).</summary>
		public readonly List<(string Id, ushort Type, ushort Count, int Ruby, uint Gold, int Wing)> GuestPurchases = new List<(string, ushort, ushort, int, uint, int)>();

		/// <summary>u16 os, i16 version, the id, type, count, then the ruby, gold and wing totals: kept as reported. No receipt
		/// goes with it: the client takes it as unpaid.</summary>
		void GuestPurchase(Session s, Req q, Reply w)
		{
			q.Skip(4);
			GuestPurchases.Add((q.Str(), q.U16(), q.U16(), Wire.RubyFrom(q.U16()), Wire.GoldFrom(q.U32()), Wire.WingFrom(q.U16())));
			w.Bool(true);
		}

		readonly HashSet<string> usedReceipts = new HashSet<string>();

		/// <summary>The billing stand-in's order id is "GPA." and the receipt the client sends; each is taken once.</summary>
		bool PaidReceipt(string receipt)
		{
			bool issued = GoogleIAB.Consumed.Concat(GoogleIAB.OwnedPurchases).Any(p => p.orderId == "GPA." + receipt);
			return issued && usedReceipts.Add(receipt);
		}

		/// <summary>receipt, type, then ruby (gift box) or count, ruby, gold, wing (package). Paid after a receipt
		/// check on this connection, or with a paid receipt in the request.</summary>
		void ReceiptPurchase(Session s, Req q, Reply w)
		{
			bool paid = PaidReceipt(q.Str()) | s.Receipt;
			s.Receipt = false;
			ushort type = q.U16();
			if (w.Id == 2631) Set(s, w, q.U16(), null, null, null);
			else { q.U16(); Set(s, w, q.U16(), q.U32(), q.U16(), null); }
			w.U16(type).Bool(paid);
			if (w.Id == 2637) w.I16(0).I16(0).I16(0).I16(0);   // no package contents are known here: no cards
		}

		/// <summary>1 with the coupon's items (added to the record), 2 when this user used it already, 0 for an unknown code.</summary>
		void Coupon(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			string code = Encoding.UTF8.GetString(q.Bytes(q.I16()));
			short[] items;
			if (!Settings.Coupons.TryGetValue(code, out items)) { w.Bool(true).I16(0); return; }
			if (!u.UsedCoupons.Add(code)) { w.Bool(true).I16(2); return; }
			w.Bool(true).I16(1).I16(items.Length / 2);
			foreach (short v in items) w.I16(v);
			for (int i = 0; i + 1 < items.Length; i += 2) Credit(u, items[i], items[i + 1]);
		}

		/// <summary>Card prices (ruby-coded) and free-gift values; 3727 adds the ad interval and count, 3729 also the WAD/RAD limits (ruby-coded).</summary>
		void Options(Session s, Req q, Reply w)
		{
			Settings o = Settings;
			w.Bool(true);
			foreach (short p in o.CardPrices) w.U16(Wire.RubyTo(p));   // ruby-coded, as the card buttons read them
			if (w.Id == 3721) { w.U16(Wire.RubyTo(o.RepeatTime)).I16(o.RewardValue); return; }
			w.U16(Wire.RubyTo(o.RepeatType)).U16(Wire.RubyTo(o.AdInterval)).U16(Wire.RubyTo(o.AdMaxCount));
			if (w.Id == 3729) w.U16(Wire.RubyTo(o.MaxForWAD)).U16(Wire.RubyTo(o.MaxForRAD));
		}
	}
}
