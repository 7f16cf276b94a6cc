// Stand-in of the game's server: login (connect 1440-1448, reconnect, unregister), account links
// (Facebook id, China id and password, new uid) and the root/hack check.
using System;
using System.Collections.Generic;
using System.Linq;
using Protocol;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		readonly Dictionary<string, string> facebook = new Dictionary<string, string>();   // Facebook id → uid
		readonly Dictionary<string, string[]> china = new Dictionary<string, string[]>();  // China id → {uid, password}

		/// <summary>The rank season: whole weeks since a Monday, as the connect and rank replies carry it.</summary>
		static int Season { get { return (int)((DateTime.Today - new DateTime(2000, 1, 3)).TotalDays / 7); } }

		void MapLogin()
		{
			On(Connect, 1440, 1442, 1444, 1446, 1448);
			On(Reconnect, (ushort)eProtocol.PID_RECONNECT_REQ);
			On(Unregister, 2020);
			On(RegisterFacebook, (ushort)eProtocol.PID_REGIST_FACEBOOK2_REQ);
			On((s, q, w) => Found(w, Key(facebook, q.Str())), (ushort)eProtocol.PID_FIND_FACEBOOK_REQ);
			On((s, q, w) => Found(w, Value(facebook, q.Str())), (ushort)eProtocol.PID_FIND_FACEBOOK2UID_REQ);
			On(NewUid, (ushort)eProtocol.PID_NEW_UID);
			On(FindChina, (ushort)eProtocol.PID_FIND_CHINA_REQ);
			On(RegisterChina, (ushort)eProtocol.PID_REGISTER_CID2_REQ);
			On((s, q, w) => w.Bool(true).I16((q.I16() != 0 ? 1 : 0) | (q.I16() != 0 ? 2 : 0)), (ushort)PROTOCOL_DEFINE.PROTOCOL_CHECK_ROOT);
		}

		/// <summary>u16 os, u16 version, i16 log, u16 event, id, then the friends to add (1442, 1448) or remove (1444), 1448 adding a removal list.</summary>
		void Connect(Session s, Req q, Reply w)
		{
			q.U16();
			ushort version = q.U16();
			q.Skip(4);
			string id = q.UserId();
			string list = q.Str();
			if (Settings.ConnectRefusal != null) throw new Refused(Settings.ConnectRefusal);
			if (id.Length == 0) throw new Refused("ER_8");
			if (version < Settings.MinVersion) throw new Refused("ER_5");
			UserRecord u = Record(id);
			if (u.Blocked) throw new Refused("ER_7");
			s.User = u;
			List<string> added = q.Id == 1444 ? new List<string>() : Ids(list);
			List<string> gone = q.Id == 1444 ? Ids(list) : q.Id == 1448 ? Ids(q.Str()) : new List<string>();
			u.Friends.AddRange(added.Where(f => f != id && !u.Friends.Contains(f)).Distinct());
			u.Friends.RemoveAll(gone.Contains);
			bool newDay = u.Rollover();

			byte[] notice = System.Text.Encoding.UTF8.GetBytes(Settings.Notice);
			w.Bool(true).U16(notice.Length).I16(Settings.NoticeNumber).Bytes(notice).U16(Settings.Events.Count);
			foreach (KeyValuePair<ushort, string> e in Settings.Events) w.U16(e.Key).Str(e.Value);
			FriendRows(w, u);
			GiftRows(w, u);
			w.U16(Wire.RubyTo(u.Ruby)).U32(Wire.GoldTo(u.Gold)).U16(Wire.WingTo(u.Wing)).Date(u.LastGameTime);
			w.U16(u.ChargingTime).U16(newDay ? 1 : 0).U16(u.Enchant).U16(u.Dice).U16(u.Stone);
			w.U32(u.KillCount).U32(u.MaxScore).U16(0).U16s(u.Totals);
			w.U32(u.TotalDistance).U32(u.TotalGames).U32(u.WeekGames).U32(u.DayGames);
			w.U16(u.WeekWingSent).U16(u.DayWingSent).U16(u.WeekCargoVisits).U16(u.DayCargoVisits).U32(u.WeekKillCount).Bool(false);
			w.U16s(u.Cargo);
			foreach (short n in u.InvenSlots) w.I16(n);
			foreach (string p in u.CurParts) w.Str(p);
			foreach (string p in u.Inven) w.Str(p);
			w.U16(u.CurCharacter).U16s(u.CharacterExp).U16s(u.Items).U16s(u.Cards);
			w.U16(u.CurMap).U16s(u.Maps).U16s(u.ShmupMaps).Bytes(u.Mission);
			w.I32(u.Distance).I16(u.Meteo).I16(u.Enemy).I16(u.Boss).I16(u.Combo).I16(0).I16(0).I16(u.DayMissionStatus);
			w.Bool(u.Profile.Length > 0).I32(Season).I16(0).U16(u.Invites.Count);
			w.I32(u.DayShmup).I32(u.TotalShmup).I32(u.TotalClearShmup);
		}

		/// <summary>u16 os, id; the reply carries wing and charge time, and for 2793 whether a new day began.</summary>
		void Reconnect(Session s, Req q, Reply w)
		{
			q.U16();
			UserRecord u = Find(q.UserId());
			if (u == null) { w.Bool(false); return; }
			s.User = u;
			bool newDay = u.Rollover();
			w.Bool(true).U16(Wire.WingTo(u.Wing)).U16(u.ChargingTime);
			if (w.Id == 2793) w.U16(newDay ? 1 : 0);
		}

		void Unregister(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			users.Remove(u.Id);
			foreach (string k in new List<string>(facebook.Keys)) if (facebook[k] == u.Id) facebook.Remove(k);
			foreach (string k in new List<string>(china.Keys)) if (china[k][0] == u.Id) china.Remove(k);
			s.User = null;
			w.Bool(true);
		}

		/// <summary>1 linked now, 2 already linked to this uid, 3 the uid or the Facebook id is linked elsewhere.</summary>
		void RegisterFacebook(Session s, Req q, Reply w)
		{
			q.U16();
			string uid = q.Str(), fb = q.Str();
			string linked = Value(facebook, fb);
			short result = linked == uid ? (short)2 : linked.Length > 0 || Key(facebook, uid).Length > 0 ? (short)3 : (short)1;
			if (result == 1) facebook[fb] = uid;
			w.Bool(true).I16(result);
		}

		/// <summary>A fresh uid, linked to the Facebook id unless that one is linked already.</summary>
		void NewUid(Session s, Req q, Reply w)
		{
			q.U16();
			q.Str();
			string fb = q.Str();
			string uid = Guid.NewGuid().ToString("N").Substring(0, Math.Min(16, Wire.IdSize));
			if (!facebook.ContainsKey(fb)) facebook[fb] = uid;
			Found(w, uid);
		}

		/// <summary>1 the China id and password match, 0 no such id, 2 wrong password.</summary>
		void FindChina(Session s, Req q, Reply w)
		{
			q.U16();
			string cid = q.Str(), pwd = q.Str();
			string[] acc;
			w.Bool(true).I16(!china.TryGetValue(cid, out acc) ? 0 : acc[1] == pwd ? 1 : 2);
		}

		/// <summary>1 registered (or the same uid and password again), 2 the China id is empty or belongs to someone else.</summary>
		void RegisterChina(Session s, Req q, Reply w)
		{
			q.U16();
			string uid = q.Str(), cid = q.Str(), pwd = q.Str();
			string[] acc;
			if (cid.Length == 0 || china.TryGetValue(cid, out acc) && (acc[0] != uid || acc[1] != pwd)) { w.Bool(true).I16(2); return; }
			china[cid] = new[] { uid, pwd };
			w.Bool(true).I16(1);
		}

		/// <summary>An i16 byte length (0 when nothing was found), then the text.</summary>
		static void Found(Reply w, string text) { w.Bool(true).Str(text); }

		static string Value(Dictionary<string, string> map, string key)
		{
			string v;
			return map.TryGetValue(key, out v) ? v : "";
		}

		static string Key(Dictionary<string, string> map, string value)
		{
			foreach (KeyValuePair<string, string> p in map) if (p.Value == value) return p.Key;
			return "";
		}

		/// <summary>Ids joined with ';' (NUL padding dropped).</summary>
		static List<string> Ids(string list)
		{
			var ids = new List<string>();
			foreach (string p in list.Split(';')) { string id = p.Trim('\0', ' '); if (id.Length > 0) ids.Add(id); }
			return ids;
		}
	}
}
