// Stand-in of the game's server: gifts, friends and friend requests, ranking, hangar visits,
// invites, the gift-receive setting and the profile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Protocol;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		void MapSocial()
		{
			On((s, q, w) => GiftRows(w.Bool(true), User(s)), (ushort)eProtocol.ePROTOCOL_GIFT_GET_REQ);
			On(SendGift, (ushort)eProtocol.ePROTOCOL_GIFT_SEND_REQ);
			On(ReceiveGift, (ushort)eProtocol.ePROTOCOL_GIFT_RECV_REQ);
			On(ReceiveAll, (ushort)eProtocol.ePROTOCOL_GET_TOTAL_GIFT_COUNT_REQ);
			On((s, q, w) => { User(s).ReceiveOn = true; w.Bool(true); }, (ushort)eProtocol.ePROTOCOL_RECEIVE_SET_ON_REQ);
			On((s, q, w) => { User(s).ReceiveOn = false; w.Bool(true); }, (ushort)eProtocol.ePROTOCOL_RECEIVE_SET_OFF_REQ);
			On(ReceiveState, (ushort)eProtocol.ePROTOCOL_CHECK_RECEIVE_STATE_REQ);

			On(GameFriends, (ushort)eProtocol.PID_GAME_FRIEND_LIST_REQ, (ushort)eProtocol.PID_ANDROID_GAME_FRIEND_LIST_REQ);
			On(SendFriendRequest, (ushort)eProtocol.PID_SEND_FRIEND_REQ, (ushort)eProtocol.PID_SEND_FRIEND2_REQ);
			On(FriendRequests, (ushort)eProtocol.PID_FRIEND_REQ_LIST_REQ);
			On(FriendRequests2, (ushort)eProtocol.PID_FRIEND_REQ_LIST2_REQ, (ushort)eProtocol.PID_ANDROID_FRIEND_REQ_LIST2_REQ);
			On(AcceptFriend, (ushort)eProtocol.PID_ACCEPT_FRIEND_REQ);
			On(DeleteFriends, (ushort)eProtocol.PID_DELETE_FRIEND_REQ);
			On(Recommend, (ushort)eProtocol.PID_GT_REQ, (ushort)eProtocol.PID_ANDROID_GT_REQ);

			On((s, q, w) => RankRows(w), (ushort)eProtocol.PID_ALL_RANK_REQ, (ushort)eProtocol.PID_ANDROID_ALLRANK_REQ,
				(ushort)eProtocol.PID_PART_RANK_REQ, (ushort)eProtocol.PID_ANDROID_PART_RANK_REQ);
			On(MyRank, (ushort)eProtocol.PID_MY_RANK_REQ);
			On(SetProfile, (ushort)eProtocol.PID_USER_PROFILE_REQ, (ushort)eProtocol.PID_ANDORID_USER_PROFILE_REQ);

			On(Visit, (ushort)eProtocol.ePROTOCOL_BEE_VISIT_REQ);
			On((s, q, w) => { UserRecord u = User(s); u.DayCargoVisits++; u.WeekCargoVisits++; w.Bool(true); }, (ushort)eProtocol.ePROTOCOL_ALLOWCNT_REQ);
			On((s, q, w) => { User(s).Visited.Add(q.UserId()); w.Bool(true); }, (ushort)eProtocol.ePROTOCOL_ALLOWSET_REQ);
			On((s, q, w) => { User(s).Visited.Remove(q.UserId()); w.Bool(true); }, (ushort)eProtocol.ePROTOCOL_ALLOWRESET_REQ);

			On(Invite, 2215);
			On(InviteList, 2212);
		}

		/// <summary>The player, then the SNS friends who have a record: id, score, gifts on, wing sent, map, visited.</summary>
		void FriendRows(Reply w, UserRecord u)
		{
			List<UserRecord> friends = new[] { u }.Concat(u.Friends.Select(Find).Where(f => f != null)).ToList();
			w.U16(friends.Count);
			foreach (UserRecord f in friends)
				w.UserId(f.Id).U32(Wire.ScoreTo(f.MaxScore)).Bool(f.ReceiveOn).Bool(u.SentWing.Contains(f.Id)).U16(f.CurMap).Bool(u.Visited.Contains(f.Id));
		}

		static void GiftRows(Reply w, UserRecord u)
		{
			w.U16(u.Gifts.Count);
			foreach (Gift g in u.Gifts) w.UserId(g.From).U16(g.Type).U16(g.Count).Date(g.Date);
		}

		/// <summary>Refused when the receiver is unknown or has gifts turned off.</summary>
		void SendGift(Session s, Req q, Reply w)
		{
			UserRecord u = User(s), to = Find(q.UserId());
			ushort type = q.U16(), count = q.U16();
			if (to == null || !to.ReceiveOn) { w.Bool(false); return; }
			to.Gifts.Add(new Gift { From = u.Id, Type = type, Count = count, Date = Stamp() });
			u.SentWing.Add(to.Id);
			u.DayWingSent++;
			u.WeekWingSent++;
			w.Bool(true);
		}

		/// <summary>Takes one gift out of the box (sender, type, count and date must match) and adds its item.</summary>
		void ReceiveGift(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			string from = q.UserId();
			ushort type = q.U16(), count = q.U16();
			string date = q.Text(Wire.DateSize);
			Gift g = u.Gifts.Find(x => x.From == from && x.Type == type && x.Count == count && x.Date == date);
			if (g != null) Credit(u, g.Type, g.Count);
			w.Bool(g != null && u.Gifts.Remove(g));
		}

		/// <summary>Takes the given number of gifts (the whole box when the count covers it) and adds their items.</summary>
		void ReceiveAll(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			int n = Math.Min(q.U16(), u.Gifts.Count);
			foreach (Gift g in u.Gifts.GetRange(0, n)) Credit(u, g.Type, g.Count);
			u.Gifts.RemoveRange(0, n);
			w.Bool(true);
		}

		/// <summary>1 when the user takes gifts, 0 when blocked.</summary>
		void ReceiveState(Session s, Req q, Reply w)
		{
			UserRecord other = Find(q.Str());
			if (other == null) w.Bool(false);
			else w.Bool(true).I16(other.ReceiveOn ? 1 : 0);
		}

		void GameFriends(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			List<UserRecord> friends = u.GameFriends.Select(Find).Where(f => f != null).ToList();
			w.Bool(true).I16(friends.Count);
			foreach (UserRecord f in friends)
			{
				w.UserId(f.Id).U32(Wire.ScoreTo(f.MaxScore)).Bool(!f.ReceiveOn).Bool(u.SentWing.Contains(f.Id)).U16(f.CurMap).Bool(u.Visited.Contains(f.Id));
				w.Str(f.Nick).Str(f.Image).I16(f.ShowProfile ? 1 : 0);
			}
		}

		/// <summary>PID_SEND_FRIEND: id. PID_SEND_FRIEND2: i16 id length, id, i16 character, u16 its exp, i16 nick length, nick.</summary>
		void SendFriendRequest(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			bool second = q.Id == (ushort)eProtocol.PID_SEND_FRIEND2_REQ;
			UserRecord to = Find(second ? q.Text(q.I16()) : q.UserId());
			var r = new FriendRequest { From = u.Id, Nick = u.Nick, Image = u.Image, Character = (short)u.CurCharacter, Level = u.CharacterExp[u.CurCharacter] };
			if (second)
			{
				r.Character = q.I16();
				r.Level = q.U16();
				string nick = q.Text(q.I16());
				if (nick.Length > 0) u.Nick = r.Nick = nick;
			}
			if (to == null || to == u || to.GameFriends.Contains(u.Id) || to.Requests.Exists(x => x.From == u.Id)) { w.Bool(false); return; }
			to.Requests.Add(r);
			w.Bool(true);
			if (second) w.I16(u.Requests.Count);
		}

		void FriendRequests(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			w.Bool(true).I16(u.Requests.Count);
			foreach (FriendRequest r in u.Requests) w.UserId(r.From).Str(r.Nick).Str(r.Image).I16(r.State);
			FriendCounts(w, u);
		}

		void FriendRequests2(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			w.Bool(true).I16(u.Requests.Count);
			foreach (FriendRequest r in u.Requests) w.UserId(r.From).Str(r.Nick).I16(r.Character).U16(r.Level);
			FriendCounts(w, u);
		}

		static void FriendCounts(Reply w, UserRecord u)
		{
			w.I16(u.GameFriends.Count).I16(u.Requests.Count).I16(u.Deleted);
		}

		/// <summary>id, i16 state: 1 accepts (both become game friends), anything else declines.</summary>
		void AcceptFriend(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			string from = q.UserId();
			short state = q.I16();
			FriendRequest r = u.Requests.Find(x => x.From == from);
			UserRecord other = Find(from);
			if (r == null) { w.Bool(false); return; }
			u.Requests.Remove(r);
			if (state == 1 && other != null)
			{
				if (!u.GameFriends.Contains(from)) u.GameFriends.Add(from);
				if (!other.GameFriends.Contains(u.Id)) other.GameFriends.Add(u.Id);
			}
			w.Bool(true).I16(u.GameFriends.Count);
		}

		/// <summary>u16 length, ids joined with ';'. Status 1 when every id was a game friend.</summary>
		void DeleteFriends(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			bool all = true;
			foreach (string id in Ids(q.Text(q.U16())))
			{
				all &= u.GameFriends.Remove(id);
				UserRecord other = Find(id);
				if (other != null) other.GameFriends.Remove(u.Id);
				u.Deleted++;
			}
			w.Bool(true).I16(u.GameFriends.Count).I16(all ? 1 : 0);
		}

		/// <summary>Up to ten players who are neither friends nor asked already.</summary>
		void Recommend(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			List<UserRecord> picks = users.Values.Where(o => o != u && !u.GameFriends.Contains(o.Id) && !u.Friends.Contains(o.Id)
				&& !o.Requests.Exists(r => r.From == u.Id)).Take(10).ToList();
			w.Bool(true).I16(picks.Count);
			foreach (UserRecord o in picks) w.UserId(o.Id).Str(o.Nick).I16(o.CurCharacter).U16(o.CharacterExp[o.CurCharacter]);
		}

		List<UserRecord> Ranked()
		{
			return users.Values.Where(u => u.MaxScore > 0).OrderByDescending(u => u.MaxScore).ThenBy(u => u.Id, StringComparer.Ordinal).ToList();
		}

		/// <summary>Season, sub number, then the top 100: id, score, Base64 of "nick;image;show".</summary>
		void RankRows(Reply w)
		{
			List<UserRecord> top = Ranked().Take(100).ToList();
			w.Bool(true).I32(Season).I16(0).I16(top.Count);
			foreach (UserRecord u in top)
			{
				string info = Convert.ToBase64String(Encoding.UTF8.GetBytes(u.Nick.Replace(';', ' ') + ";" + u.Image + ";" + (u.ShowProfile ? 1 : 0)));
				w.UserId(u.Id).U32(Wire.ScoreTo(u.MaxScore)).I16(info.Length).Bytes(Encoding.ASCII.GetBytes(info));
			}
		}

		/// <summary>The 1-based place among scored players (0 without a score), then the score.</summary>
		void MyRank(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			w.Bool(true).I32(u.MaxScore > 0 ? Ranked().IndexOf(u) + 1 : 0).I32((int)Wire.ScoreTo(u.MaxScore));
		}

		/// <summary>u16 length, the Base64 of "nick;image;show" (ProfileData); an empty field leaves that one as it was.</summary>
		void SetProfile(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			u.Profile = q.Str();
			string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(u.Profile)).Split(';');
			if (parts.Length >= 3)
			{
				if (parts[0].Length > 0) u.Nick = parts[0];
				if (parts[1].Length > 0) u.Image = parts[1];
				if (parts[2].Length > 0) u.ShowProfile = parts[2] == "1";
			}
			w.Bool(true);
		}

		/// <summary>A player's hangar: best distance and score, cargo, current parts, character, exp, missions.</summary>
		void Visit(Session s, Req q, Reply w)
		{
			User(s);
			UserRecord f = Find(q.UserId());
			if (f == null) { w.Bool(false); return; }
			w.Bool(true).U32(f.MaxDistance).U32(f.MaxScore).U16s(f.Cargo);
			foreach (string p in f.CurParts) w.Str(p);
			w.U16(f.CurCharacter).U16s(f.CharacterExp).Bytes(f.Mission);
		}

		void Invite(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			string id = q.UserId();
			if (!u.Invites.Contains(id)) u.Invites.Add(id);
			w.Bool(true);
		}

		void InviteList(Session s, Req q, Reply w)
		{
			UserRecord u = User(s);
			w.Bool(true).U16(u.Invites.Count);
			foreach (string id in u.Invites) w.UserId(id);
			w.Bool(Settings.InviteEvent).U16(u.Invites.Count);
		}
	}
}
