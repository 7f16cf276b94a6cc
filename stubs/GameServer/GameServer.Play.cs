// Stand-in of the game's server: race start and end (and give-up), shmup start, skip, give-up and
// end, and attendance. A race costs one wing, a shmup the wings it names.
using System;
using Protocol;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		void MapPlay()
		{
			On(GameStart, 2017, (ushort)eProtocol.PID_GAMESTARTA2_REQ);
			On(GameEnd, 1980, (ushort)eProtocol.ePROTOCOL_GAME_END_SINGLE);
			On((s, q, w) => { User(s).Items = q.U16s(5); EndRows(w, User(s)); }, 1910);
			On(ShmupStart, 2754);
			On((s, q, w) => { User(s).Items[Skill] = q.U16(); ShmupRows(w, User(s)); }, (ushort)eProtocol.ePROTOCOL_SHMUPGIVEUP_REQ);
			On(ShmupEnd, (ushort)eProtocol.ePROTOCOL_SHMUPEND_REQ, (ushort)eProtocol.ePROTOCOL_CHALLENGE_SHMUPEND_REQ);
			On(Attend, (ushort)eProtocol.ePROTOCOL_ATTEND_START_REQ);
			On((s, q, w) => { UserRecord u = User(s); w.Bool(true).U16(u.AttendCount).Fixed(u.AttendDate.Length > 0 ? u.AttendDate : "0", 6); },
				(ushort)eProtocol.ePROTOCOL_ATTEND_CHECK_REQ);
		}

		/// <summary>The five item counts left after the start; fails without a wing.</summary>
		void GameStart(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort[] items = q.U16s(5);
			if (u.Wing < 1) { w.Bool(false); return; }
			u.Wing--;
			u.Items = items;
			w.Bool(true).U16(Wire.WingTo(u.Wing)).U16(u.ChargingTime);
		}

		/// <summary>The race result in _GAMEEND_REQ's order (LoginManager.CurrencyAndGame.cs GameEnd); the reply lists friends, gifts, wing.</summary>
		void GameEnd(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			u.MaxScore = Math.Max(u.MaxScore, Wire.ScoreFrom(q.U32()));
			u.Ruby = Wire.RubyFrom(q.U16());
			u.Gold = Wire.GoldFrom(q.U32());
			u.Wing = Wire.WingFrom(q.U16());
			u.WeekKillCount = q.U16();
			u.Enchant = q.U16();
			u.Dice = q.U16();
			u.Stone = q.U16();
			u.KillCount = q.U16();
			u.Totals = q.U16s(7);
			u.TotalDistance = q.U32();
			q.U16();                        // mini-game count
			u.Items = q.U16s(5);
			u.CurCharacter = q.U16();
			u.CharacterExp[u.CurCharacter] = (ushort)q.U64();
			q.U16();                        // start map
			ushort[] maps = q.U16s(q.U16());
			Array.Copy(maps, u.Maps, Math.Min(maps.Length, u.Maps.Length));
			u.CurMap = q.U16();
			byte[] mission = q.Bytes(q.Left - 29);   // declared 30 bytes; the record keeps 15
			Array.Copy(mission, u.Mission, Math.Min(MissionManager.TOTAL_MISSION_SIZE, mission.Length));
			u.Distance = q.I32();
			u.MaxDistance = Math.Max(u.MaxDistance, (uint)Math.Max(0, u.Distance));
			u.Meteo = q.I16(); u.Enemy = q.I16(); u.Boss = q.I16(); u.Combo = q.I16();
			if (q.Bool()) u.Cards = q.U16s(8);
			u.TotalGames++; u.WeekGames++; u.DayGames++;
			u.LastGameTime = Stamp();
			EndRows(w, u);
		}

		void EndRows(Reply w, UserRecord u)
		{
			w.Bool(true);
			FriendRows(w, u);
			GiftRows(w, u);
			w.U16(Wire.WingTo(u.Wing)).U16(u.ChargingTime);
		}

		/// <summary>u16 mode (1 = skip, which adds the new gold total), u16 wings needed.</summary>
		void ShmupStart(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			ushort mode = q.U16(), need = q.U16();
			if (u.Wing < need) { w.Bool(false); return; }
			u.Wing -= need;
			if (mode == 1) u.Gold = Wire.GoldFrom(q.U32());
			w.Bool(true).U16(Wire.WingTo(u.Wing)).U16(u.ChargingTime);
		}

		/// <summary>The special skill's place among the five item counts, as eItemType numbers it: what a shmup's end and give-up send.</summary>
		const int Skill = (int)eItemType.SpecialSkill;

		/// <summary>_SHMUP_GAMEEND_DATA: map, play count, success, ruby, gold, enchant, dice, skill, [8 cards], [special part].</summary>
		void ShmupEnd(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			if (Settings.RefuseShmupResults) { w.Bool(false); return; }
			short map = q.I16(), count = q.I16();
			if (q.Bool())
			{
				if (map >= 0 && map < u.ShmupMaps.Length) u.ShmupMaps[map] = (ushort)count;
				u.TotalClearShmup++;
			}
			u.Ruby = Wire.RubyFrom(q.U16());
			u.Gold = Wire.GoldFrom(q.U32());
			u.Enchant = q.U16();
			u.Dice = q.U16();
			u.Items[Skill] = q.U16();
			if (q.Bool()) u.Cards = q.U16s(8);
			if (q.Bool()) AddPart(u, 3, q.Text(q.I16()));
			u.DayShmup++; u.TotalShmup++;
			ShmupRows(w, u);
		}

		void ShmupRows(Reply w, UserRecord u)
		{
			w.Bool(true);
			GiftRows(w, u);
			w.U16(Wire.WingTo(u.Wing)).U16(u.ChargingTime);
		}

		/// <summary>Once a day: the count goes up and the day's reward (wing 1, gold 500, ruby 1 in turn) is added.</summary>
		void Attend(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			string today = DateTime.Now.ToString("yyMMdd");
			if (u.AttendDate == today) { w.Bool(false); return; }
			u.AttendDate = today;
			u.AttendCount++;
			int type = new[] { 1, 3, 2 }[(u.AttendCount - 1) % 3];
			w.Bool(true).U16(u.AttendCount).U16(Wire.RubyTo(0)).U16(type);
			if (type == 1) { u.Wing += 1; w.U16(Wire.WingTo(1)); }
			else if (type == 2) { u.Ruby += 1; w.U16(Wire.RubyTo(1)); }
			else { u.Gold += 500; w.U32(Wire.GoldTo(500)); }
		}
	}
}
