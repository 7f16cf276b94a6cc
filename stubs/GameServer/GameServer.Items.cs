// Stand-in of the game's server: equipment parts (buy, enchant, colour, lottery, break, current
// parts and inventories), characters, items, hangar cargo, dice rewards, daily missions, missions
// and inventory slots. Part types index the records' body/wing/option/special lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Protocol;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		void MapItems()
		{
			On(BuyPart, (ushort)PGAMEPRO.PRO_EQUIP_BUY, (ushort)PGAMEPRO.PRO_EQUIP_BUY1);
			On(EnchantOrColor, (ushort)PGAMEPRO.PRO_EQUIP_ENCHANT, (ushort)PGAMEPRO.PRO_EQUIP_COLOR);
			On(Lottery, (ushort)PGAMEPRO.PRO_EQUIP_LOTTERY, (ushort)PGAMEPRO.PRO_EQUIP_LOTTERY1);
			On(BreakPart, (ushort)eProtocol.ePROTOCOL_PARTS_BREAK_REQ);
			On((s, q, w) => Parts(s, w, User(s).CurParts, q.Str(), q.Str(), q.Str()), (ushort)PGAMEPRO.PRO_EQUIP_APPLY);
			On((s, q, w) => Parts(s, w, User(s).Inven, q.Str(), q.Str(), q.Str()), (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN);
			On((s, q, w) => { User(s).CurParts[q.U16()] = q.Str(); w.Bool(true); }, (ushort)PGAMEPRO.PRO_EQUIP_CURRENT1);
			On((s, q, w) => { User(s).Inven[q.U16()] = q.Str(); w.Bool(true); }, (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN1);
			On(PaidInven, (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN2);
			On(CurrentAndInven, (ushort)PGAMEPRO.PRO_EQUIP_CURRENT, (ushort)PGAMEPRO.PRO_EQUIP_CURRENT2);

			On((s, q, w) => { UserRecord u = User(s); for (int i = 0; q.Left >= 2 && i < u.Cargo.Length; i++) u.Cargo[i] = q.U16(); w.Bool(true); }, (ushort)PGAMEPRO.PRO_HANGARINFO_SET);
			On((s, q, w) => { User(s).Cargo[q.U16()] = q.U16(); Set(s, w, q.U16(), q.U32(), null, null); }, (ushort)PGAMEPRO.PRO_HANGARINFO_BUY);

			On(ChangeCharacter, (ushort)eProtocol.ePROTOCOL_CHA_CHANGECAHRACTER_REQ);
			On(BuyCharacter, (ushort)eProtocol.ePROTOCOL_CHA_BUYCHARACTER_REQ);
			On((s, q, w) => { UserRecord u = User(s); for (int i = 0; q.Left > 6 && i < u.Items.Length; i++) u.Items[i] = q.U16(); Set(s, w, q.U16(), q.U32(), null, null); },
				(ushort)eProtocol.ePROTOCOL_ITEM_BUY_REQ);
			// SaveDiceReward: dice, 5 item counts, ruby, gold, enchant.
			On((s, q, w) => { UserRecord u = User(s); u.Dice = q.U16(); u.Items = q.U16s(5); Set(s, w, q.U16(), q.U32(), null, q.U16()); }, 2480);
			// SaveDiceCardReward: dice, card type, its new count.
			On((s, q, w) => { UserRecord u = User(s); u.Dice = q.U16(); u.Cards[q.U16()] = q.U16(); w.Bool(true); }, 2485);
			On((s, q, w) => { User(s).Dice = q.U16(); w.Bool(true); }, 2660);
			// GetDailyReward: i16 mission status, i16 reward type, the new total (u32 gold or u16 ruby).
			On((s, q, w) => { User(s).DayMissionStatus = q.I16(); q.I16(); Pay(s, w, q, 4); }, 2650);
			// ExpandInventory: i16 part type, i16 slots added, ruby.
			On((s, q, w) => { User(s).InvenSlots[q.I16()] += q.I16(); Set(s, w, q.U16(), null, null, null); }, 2795);

			On((s, q, w) => { User(s).Mission = q.Bytes(MissionManager.TOTAL_MISSION_SIZE); w.Bool(true); }, (ushort)PGAMEPRO.PRO_MISSIONINFO_SET);
			On((s, q, w) => w.Bool(true).Bytes(User(s).Mission), (ushort)PGAMEPRO.PRO_MISSIONINFO_GET);
		}

		/// <summary>PRO_EQUIP_BUY: ruby, gold, type, part id (added to that inventory). PRO_EQUIP_BUY1: ruby, gold, item code.</summary>
		void BuyPart(Session s, Req q, Reply w)
		{
			ushort ruby = q.U16();
			uint gold = q.U32();
			if (q.Id == (ushort)PGAMEPRO.PRO_EQUIP_BUY) AddPart(User(s), q.U16(), q.Str());
			Set(s, w, ruby, gold, null, null);
		}

		/// <summary>type, part id, the type's new inventory, then the new enchant count (plain) or ruby (coded).</summary>
		void EnchantOrColor(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort type = q.U16();
			q.Str();
			u.Inven[type] = q.Str();
			if (q.Id == (ushort)PGAMEPRO.PRO_EQUIP_ENCHANT) Set(s, w, null, null, null, q.U16());
			else Set(s, w, q.U16(), null, null, null);
		}

		/// <summary>The card counts, then a type and the part won (PRO_EQUIP_LOTTERY) or an item code (LOTTERY1).</summary>
		void Lottery(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			bool part = q.Id == (ushort)PGAMEPRO.PRO_EQUIP_LOTTERY;
			int cards = part ? CardsBeforePart(q) : (q.Size - 2) / 2;
			for (int i = 0; i < cards; i++) { ushort c = q.U16(); if (i < u.Cards.Length) u.Cards[i] = c; }
			if (part) AddPart(u, q.U16(), q.Str());
			w.Bool(true);
		}

		/// <summary>The card count array's length is not sent: it is the one that leaves "type, length, id" exactly (8 first).</summary>
		static int CardsBeforePart(Req q)
		{
			byte[] b = q.Body;
			foreach (int n in new[] { 8 }.Concat(Enumerable.Range(0, b.Length / 2)))
				if (2 * n + 4 <= b.Length && BitConverter.ToUInt16(b, 2 * n + 2) == b.Length - 2 * n - 4) return n;
			throw new InvalidDataException("no card count fits the lottery request");
		}

		/// <summary>type, part id (taken out of the inventory), the new enchant count.</summary>
		void BreakPart(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort type = q.U16();
			string part = q.Str();
			List<string> ids = Ids(u.Inven[type]);
			ids.Remove(part);
			u.Inven[type] = string.Join(";", ids);
			Set(s, w, null, null, null, q.U16());
		}

		void Parts(Session s, Reply w, string[] into, string body, string wing, string option)
		{
			into[0] = body;
			into[1] = wing;
			into[2] = option;
			w.Bool(true);
		}

		/// <summary>MYINVEN2: type, length, ids, i16 pay type and the new total (u32 gold or u16 ruby).</summary>
		void PaidInven(Session s, Req q, Reply w)
		{
			ushort type = q.U16();
			User(s).Inven[type] = q.Str();
			q.I16();
			Pay(s, w, q, 4);
		}

		/// <summary>type, current part, inventory; CURRENT2 adds an i16 pay type and the new total (u32 gold or u16 ruby).</summary>
		void CurrentAndInven(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort type = q.U16();
			u.CurParts[type] = q.Str();
			u.Inven[type] = q.Str();
			if (q.Id != (ushort)PGAMEPRO.PRO_EQUIP_CURRENT2) { w.Bool(true); return; }
			q.I16();
			Pay(s, w, q, 6);   // the declared size has two bytes past the value
		}

		/// <summary>A new total paid with: u32 gold when goldLeft bytes are left, else u16 ruby.</summary>
		void Pay(Session s, Reply w, Req q, int goldLeft)
		{
			if (q.Left >= goldLeft) Set(s, w, null, q.U32(), null, null);
			else Set(s, w, q.U16(), null, null, null);
		}

		static void AddPart(UserRecord u, ushort type, string part)
		{
			u.Inven[type] = u.Inven[type].Length == 0 ? part : u.Inven[type] + ";" + part;
		}

		void ChangeCharacter(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort c = q.U16();
			bool owned = c < u.CharacterExp.Length && u.CharacterExp[c] > 0;
			if (owned) u.CurCharacter = c;
			w.Bool(owned);
		}

		/// <summary>current character, the one bought (it starts at exp 1), ruby, gold.</summary>
		void BuyCharacter(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			u.CurCharacter = q.U16();
			ushort buy = q.U16();
			if (u.CharacterExp[buy] == 0) u.CharacterExp[buy] = 1;
			Set(s, w, q.U16(), q.U32(), null, null);
		}
	}
}
