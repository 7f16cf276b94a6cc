// Stand-in of the game's server: what it keeps per user id, with the values a new player starts
// with, and the server-wide settings (card prices, ad limits, coupons, version gate, notice, events).
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
	public sealed class Gift
	{
		public string From;
		public ushort Type, Count;
		public string Date;
	}

	/// <summary>A friend request waiting in the receiver's record.</summary>
	public sealed class FriendRequest
	{
		public string From, Nick, Image;
		public short State, Character;
		public ushort Level;
	}

	public sealed class UserRecord
	{
		public readonly string Id;
		public UserRecord(string id) { Id = id; Maps[0] = 1; Nick = id; }

		// Currency (plain values; the wire codes them).
		public int Ruby, Wing = 5, Enchant;
		public uint Gold;
		public ushort ChargingTime;

		public ushort[] Cards = new ushort[8];
		public ushort[] Items = new ushort[5];
		public Dictionary<ushort, uint> Counts = new Dictionary<ushort, uint>();   // SetRGWC by type
		public ushort CurCharacter;
		public ushort[] CharacterExp = { 1, 0, 0, 0, 0, 0 };                        // owned when > 0
		/// <summary>Body, wing, option and special parts: the current one and the inventory list.</summary>
		public string[] CurParts = { "", "", "", "" };
		public string[] Inven = { "", "", "", "" };
		public short[] InvenSlots = { 10, 10, 10, 10 };
		public ushort[] Cargo = new ushort[Wire.DateSize];
		public ushort CurMap;
		public ushort[] Maps = new ushort[Wire.MapCount];      // 0 locked, 1 open, 2 boss cleared
		public ushort[] ShmupMaps = new ushort[60];
		public byte[] Mission = new byte[MissionManager.TOTAL_MISSION_SIZE];
		public short DayMissionStatus;

		// Play records.
		public uint MaxScore, MaxDistance, KillCount, WeekKillCount, TotalDistance, TotalGames, WeekGames, DayGames;
		public ushort Dice, Stone;
		public ushort[] Totals = new ushort[7];   // dice, death, magnet, nitro, laser, boss, skill
		public int Distance;
		public short Meteo, Enemy, Boss, Combo;
		public string LastGameTime = "";
		public int DayShmup, TotalShmup, TotalClearShmup;

		// Social.
		public List<Gift> Gifts = new List<Gift>();
		public List<string> Friends = new List<string>();        // SNS friends sent with the connect request
		public List<string> GameFriends = new List<string>();
		public List<FriendRequest> Requests = new List<FriendRequest>();
		public HashSet<string> SentWing = new HashSet<string>(), Visited = new HashSet<string>();
		public ushort WeekWingSent, DayWingSent, WeekCargoVisits, DayCargoVisits, Deleted;
		public bool ReceiveOn = true;
		public List<string> Invites = new List<string>();
		public string Nick, Image = "", Profile = "";
		public bool ShowProfile;

		// Attendance, day rollover, options.
		public ushort AttendCount;
		public string AttendDate = "";      // yyMMdd of the last attendance
		public string Day = "";             // yyMMdd of the last connect or reconnect
		public int AdsToday;
		public bool ShowBanner = true, Promotion, Blocked;
		public bool Purchased;              // made a paid purchase (the first one earns the in-app event bonus)
		public HashSet<string> UsedCoupons = new HashSet<string>();
		public List<short> LegendGifts = new List<short>();   // the types of the legend gifts paid for

		/// <summary>Starts a new day if the calendar moved; true when it did.</summary>
		public bool Rollover()
		{
			string today = DateTime.Now.ToString("yyMMdd");
			if (Day == today) return false;
			Day = today;
			DayGames = 0; DayWingSent = 0; DayCargoVisits = 0; DayShmup = 0; AdsToday = 0;
			Distance = 0; Meteo = Enemy = Boss = Combo = DayMissionStatus = 0;
			Array.Clear(ShmupMaps, 0, ShmupMaps.Length);
			SentWing.Clear(); Visited.Clear();
			return true;
		}
	}

	/// <summary>Server-wide values the option, coupon and version replies carry.</summary>
	public sealed class Settings
	{
		/// <summary>normal random/body/wing/option, then advance random/body/wing/option.</summary>
		public short[] CardPrices = { 10, 15, 15, 15, 30, 45, 45, 45 };
		public short RepeatTime = 6, RepeatType = 1, RewardValue = 1;
		public ushort AdInterval = 3, AdMaxCount = 10, MaxForWAD = 5, MaxForRAD = 5;
		public bool CouponEvent, InviteEvent;
		/// <summary>Coupon code → (item code, count) pairs.</summary>
		public Dictionary<string, short[]> Coupons = new Dictionary<string, short[]>();
		public int MinVersion;
		/// <summary>The notice ("text;url") with its number, and the events (number, "text;url"), sent with the connect reply.</summary>
		public string Notice = "";
		public short NoticeNumber;
		public List<KeyValuePair<ushort, string>> Events = new List<KeyValuePair<ushort, string>>();
		/// <summary>When set ("ER_n"), every connect is refused with it (a test's or run's knob).</summary>
		public string ConnectRefusal;
		/// <summary>When set, shmup results are answered with the failure flag and not kept (a test's knob).</summary>
		public bool RefuseShmupResults;
	}
}
