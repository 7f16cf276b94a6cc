/*
 * Tests LoginManager's server and service calls one group per test. Most tests log in as a guest
 * against a GameServer with a chosen uid, seed or read that uid's UserRecord, and await each call
 * with Done or Reply, which run the frame loop until the call's callback runs. Offline branches
 * clear LoginManager.isLogin and read the SQLite LocalDB.db row back through LocalRow. Tests of
 * notifications, report mail, purchases and ads use the local web, mail, billing and ad objects
 * instead of the game server. Each test resets the frame loop first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using Mono.Data.Sqlite;
using ProtocolBufferData;
using UnityEngine;
using UnityEngine.Advertisements;
using VoxelBusters.NativePlugins;
using Xunit;

// LoginManager's server and service calls, each group through LoginManager against the stand-ins:
// the request is built, the server stand-in answers from its record, PacketACK applies the reply.
public class ServicesTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test has its own server and records, and
	/// Dispose stops it.
	/// </summary>
	readonly GameServer server = GameServer.Start(0);

	public void Dispose()
	{
		server.Stop();
	}

	// Runs the frame loop until the callback the call was given has run.
	static void Done(Action<LoginManager.ReceiveCallback> call)
	{
		bool done = false;
		call(() => done = true);
		// Asserts rather than returns, so a callback that never runs fails the test when RunUntil
		// stops.
		Assert.True(FrameLoop.RunUntil(() => done));
	}

	// The value the call's callback was given, once it has run.
	static T Reply<T>(Action<Action<T>> call)
	{
		bool done = false;
		// Holds the default value until the callback runs. Calls whose callbacks have other
		// delegate types are wrapped as v => cb(v).
		T value = default(T);
		call(v => { value = v; done = true; });
		Assert.True(FrameLoop.RunUntil(() => done));
		return value;
	}

	// An id as the server sends it: NUL-padded to its field size.
	static string Padded(string id)
	{
		// For example, "friendbb" is padded with NUL characters to USER_ID_SIZE, so it compares
		// equal to ids read back from replies.
		return id.PadRight(LoginManager.USER_ID_SIZE, '\0');
	}

	// One row of the local database, as the offline saves left it.
	static object[] LocalRow(string table)
	{
		// Opens LocalDB.db under persistentDataPath on each call. The 'localUser' row must exist,
		// or the Read assertion fails.
		using (SqliteConnection db = new SqliteConnection("URI=file:" + Path.Combine(Application.persistentDataPath, "LocalDB.db")))
		{
			db.Open();
			using (SqliteCommand cmd = new SqliteCommand("SELECT * FROM " + table + " WHERE _id='localUser'", db))
			using (SqliteDataReader r = cmd.ExecuteReader())
			{
				Assert.True(r.Read());
				// Column 0, the _id key, is skipped, so the array holds only the stored values.
				// SQLite integers come back as long, which is why expectations are written as 12L
				// and so on.
				object[] row = new object[r.FieldCount - 1];
				for (int i = 1; i < r.FieldCount; i++)
					row[i - 1] = r.GetValue(i);
				return row;
			}
		}
	}

	[Fact]
	public void CurrencyChangesReachTheServersRecordAndOfflineTheyAreSavedLocally()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "currency01");
		UserRecord u = server.Record("currency01");

		// setR, setG and setW send one new total; the others go at the game's current totals.
		CashManager.GameDiamond = 40;
		CashManager.GameCoin = 900;
		// The set...Count wrappers turn a plain count into the value the calls take. The record
		// shows the plain values back: 40, 900 and 7.
		Done(cb => login.setR(login.setRubyCount(40), cb));
		Done(cb => login.setG(login.setGoldCount(900), cb));
		Done(cb => login.setW(login.setWingCount(7), cb));
		Assert.Equal((40, 900u, 7), (u.Ruby, u.Gold, u.Wing));
		Done(cb => login.setRGW(login.setRubyCount(41), login.setGoldCount(901), login.setWingCount(8), cb));
		Done(cb => login.SetRG(login.setRubyCount(42), login.setGoldCount(902), cb));
		Done(cb => login.SetRW(login.setRubyCount(43), login.setWingCount(9), cb));
		// After the three combined calls the record holds ruby 43 and wing 9 from SetRW, and gold
		// 902 from SetRG.
		Assert.Equal((43, 902u, 9), (u.Ruby, u.Gold, u.Wing));
		Done(cb => login.SetEnchant(5, cb));
		Done(cb => login.SetRB(login.setRubyCount(44), 6, cb));
		Done(cb => login.SetGB(login.setGoldCount(903), 7, cb));
		// The enchant value is the last one sent: 5, then 6 from SetRB, then 7 from SetGB.
		Assert.Equal((44, 903u, 7), (u.Ruby, u.Gold, u.Enchant));
		Done(cb => login.SetRGWB(login.setRubyCount(45), login.setGoldCount(904), login.setWingCount(10), 8, cb));
		Assert.Equal((45, 904u, 10, 8), (u.Ruby, u.Gold, u.Wing, u.Enchant));
		Done(cb => login.setC(3, 12, cb));
		// setC(3, 12) stores 12 in card slot 3 of the record.
		Assert.Equal(12, u.Cards[3]);

		// Exchanges: a u32 or a u16 count.
		Done(cb => login.SetRGWC((ushort)3, 70001u, cb));
		Done(cb => login.SetRGWC((ushort)4, (ushort)11, cb));

		// getRGW brings the server's totals back (ReceiveRGW).
		CashManager.GameDiamond = CashManager.GameCoin = TicketCheck.getTicket = 0;
		login.getRGW();
		Assert.True(FrameLoop.RunUntil(() => CashManager.GameDiamond == 45));
		Assert.Equal((904, 10), (CashManager.GameCoin, TicketCheck.getTicket));
		Assert.Equal((70001u, 11u), (u.Counts[3], u.Counts[4]));

		// Offline nothing is sent: the totals are saved locally and the callback runs at once.
		LoginManager.isLogin = false;
		CashManager.GameDiamond = 12;
		CashManager.GameCoin = 34;
		TicketCheck.getTicket = 5;
		CashManager.GameEnchant = 6;
		bool saved = false;
		// Offline, the counts passed are 0, yet the local row holds the game's totals 12, 34, 5
		// and 6 in column order. The server record keeps ruby 45.
		login.setRGW(0, 0, 0, () => saved = true);
		Assert.True(saved);
		Assert.Equal(new object[] { 12L, 34L, 5L, 6L }, LocalRow("_userInfo"));
		Assert.Equal(45, u.Ruby);
	}

	[Fact]
	public void FriendRequestsInvitesAndVisitsGoThroughTheServer()
	{
		FrameLoop.Reset();
		// Seeds the other players before the login: friendbb with a score of 700 and a pending
		// request to friends01, friendcc with no data, and friendee with a nickname.
		server.Record("friendbb").MaxScore = 700;
		server.Record("friendcc");
		server.Record("friendee").Nick = "Ee";
		server.Record("friends01").Requests.Add(new FriendRequest { From = "friendbb", Nick = "Bee", Character = 2, Level = 9 });
		LoginManager login = TestScene.GuestLogin(server, "friends01");
		FriendManager friends = new GameObject("FriendManager").AddComponent<FriendManager>();
		MyCharacterManager characters = new GameObject("Characters").AddComponent<MyCharacterManager>();
		// The second request form is expected to carry level 5 from this character's _exp, with
		// character index 0.
		characters.m_Characters = new[] { new CharacterInfo { _exp = 5 } };

		// Asking: by the padded id, and by the id with the player's character and nickname.
		Done(cb => login.SendFriendRequest(Padded("friendcc"), cb));
		Assert.Equal("friends01", server.Record("friendcc").Requests[0].From);
		// The list is cleared so that Requests[0] is the request sent by SendFriendRequest2.
		server.Record("friendcc").Requests.Clear();
		Done(cb => login.SendFriendRequest2("friendcc", cb));
		FriendRequest asked = server.Record("friendcc").Requests[0];
		Assert.Equal(("GamePlayer", (short)0, (ushort)5), (asked.Nick, asked.Character, asked.Level));

		// The requests the player got, both forms; accepting one makes a game friend.
		_FRIENDSHIP_INFO got = Assert.Single(Reply<List<_FRIENDSHIP_INFO>>(cb => login.GetMyFriendshipList(l => cb(l))));
		Assert.Equal((Padded("friendbb"), "Bee"), (got.strFriendID, got.strNick));
		_FRIENDSHIP_INFO_2 got2 = Assert.Single(Reply<List<_FRIENDSHIP_INFO_2>>(cb => login.GetMyFriendshipList2(l => cb(l))));
		Assert.Equal(((short)2, (ushort)9), (got2.sCurChar, got2.sCharLevel));
		// Listing the requests sets FriendManager's request count to the one pending request.
		Assert.Equal((short)1, friends.m_sRequestFriendCount);
		// Accepting answers 1. friendbb then lists as a game friend with the record's score of
		// 700, and the game friend count is 1.
		Assert.Equal(1, Reply<short>(cb => login.AcceptFriend(got.strFriendID, 1, v => cb(v))));
		FriendInfo friend = Assert.Single(Reply<List<FriendInfo>>(cb => login.GetGameFriends(l => cb(l))));
		Assert.Equal((Padded("friendbb"), 700), (friend._strID, friend.score));
		Assert.Equal(1, friends.m_sGameFriendCount);

		// Recommended: players neither friends nor asked.
		_GAME_GT_INFO pick = Assert.Single(Reply<List<_GAME_GT_INFO>>(cb => login.GetRecommentFriends(l => cb(l))));
		// friendcc is left out as already asked and friendbb as a friend, which leaves friendee.
		Assert.Equal((Padded("friendee"), "Ee"), (pick.strFriendID, pick.strNick));

		// Gifts on or off, and a hangar visit: the flag, the count, then the friends scene.
		Assert.Equal(1, Reply<short>(cb => login.CheckUserReceiveState("friendbb", v => cb(v))));
		// The visit flag adds friendbb to the record's Visited list, and the false flag removes
		// it.
		Done(cb => login.SetFriendVisitFlag("friendbb", true, cb));
		Assert.Contains("friendbb", server.Record("friends01").Visited);
		Done(cb => login.SetFriendVisitFlag("friendbb", false, cb));
		Assert.Empty(server.Record("friends01").Visited);
		Done(cb => login.VisitFriendCount(cb));
		Assert.Equal(1, server.Record("friends01").DayCargoVisits);
		// FriendHangarInfo is created before VisitFriendREQ, and it is read only after
		// Scene_Friends has loaded.
		FriendHangarInfo hangar = new GameObject("FriendHangarInfo").AddComponent<FriendHangarInfo>();
		login.VisitFriendREQ("friendbb");
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_Friends"));
		Assert.Equal(("friendbb", 700u), (hangar.m_strUserID, hangar.m_UserInfo.m_nMaxScore));

		// Deleting the game friend.
		Assert.Equal(1, Reply<short>(cb => login.DeleteGameFriend(8, "friendbb", v => cb(v))));
		// Deleting answers 1 and brings the game friend count back to 0.
		Assert.Equal(0, friends.m_sGameFriendCount);

		// Invites: sent, listed back, saved and loaded from the device.
		Done(cb => login.SetInviteFriend("fbinvite1", cb));
		Done(cb => login.GetInviteListREQ(cb));
		Assert.Equal(1, InviteManager.m_nInviteCount);
		// The count is zeroed so that LoadInviteList alone has to set it back to 1 from the device
		// save.
		InviteManager.m_nInviteCount = 0;
		Assert.Equal(new[] { Padded("fbinvite1") }, login.LoadInviteList());
		Assert.Equal(1, InviteManager.m_nInviteCount);
	}

	[Fact]
	public void RanksFillFriendManagerAndComeBackFromTheDevice()
	{
		FrameLoop.Reset();
		server.Record("rankaa").MaxScore = 900;
		server.Record("rankaa").Nick = "Aa";
		server.Record("rank01").MaxScore = 500;
		LoginManager login = TestScene.GuestLogin(server, "rank01");
		FriendManager friends = new GameObject("FriendManager").AddComponent<FriendManager>();

		Done(cb => login.GetTotalRankAll(cb));
		// The ranks come back in score order, rankaa (900) before rank01 (500), as padded ids.
		Assert.Equal(new[] { Padded("rankaa"), Padded("rank01") }, friends.m_listTopRank.ConvertAll(r => r._strID));
		Assert.Equal(("Aa", 900u), (friends.m_listTopRank[0]._strNickName, friends.m_listTopRank[0]._nScore));
		// The season number set by the full list is passed back to ask for a part refresh of the
		// same season.
		Assert.NotEqual(0, friends.m_nTotalRankMainNum);

		// Within the same season a part refresh updates the listed players in place.
		server.Record("rankaa").MaxScore = 950;
		Done(cb => login.GetTotalRankPart(friends.m_nTotalRankMainNum, friends.m_sTotalRankSubNum, cb));
		Assert.Equal(950u, friends.m_listTopRank[0]._nScore);
		Done(cb => login.GetMyTotalRank(cb));
		Assert.Equal((2, 500), (friends.m_nMyTotalRank, friends.m_nMyScore));

		// SaveRank writes the list to the device. After the list is cleared, LoadRank returns the
		// same season number and refills the scores 950 and 500.
		login.SaveRank();
		friends.m_listTopRank.Clear();
		Assert.Equal(friends.m_nTotalRankMainNum, login.LoadRank());
		Assert.Equal(new[] { 950u, 500u }, friends.m_listTopRank.ConvertAll(r => r._nScore));
	}

	[Fact]
	public void CharactersAndItemsAreBoughtOnTheServerAndOfflineSavedLocally()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "items01");
		UserRecord u = server.Record("items01");

		// A character not owned cannot be chosen: no callback; bought, it can.
		bool changed = false;
		// Choosing character 1 before it is bought gives no callback within 30 frames.
		login.ChangeCharacter(1, () => changed = true);
		FrameLoop.Run(30);
		Assert.False(changed);
		// The record is expected to end at these game totals, 20 and 300, after the purchase.
		// Character 1 then has 1 exp.
		CashManager.GameDiamond = 20;
		CashManager.GameCoin = 300;
		Done(cb => login.BuyCharacter(0, 1, cb));
		Assert.Equal(((ushort)1, 20, 300u), (u.CharacterExp[1], u.Ruby, u.Gold));
		Done(cb => login.ChangeCharacter(1, cb));
		Assert.Equal(1, u.CurCharacter);

		// BuyItem sends the five item counts with ruby 15 and gold 250, and the record takes all
		// of them.
		Done(cb => login.BuyItem(new ushort[] { 1, 2, 3, 4, 5 }, 15, 250, cb));
		Assert.Equal(new ushort[] { 1, 2, 3, 4, 5 }, u.Items);
		Assert.Equal((15, 250u), (u.Ruby, u.Gold));
		// The record ends with 15 inventory slots for type 2 and with the ruby value sent, 10.
		Done(cb => login.ExpandInventory(2, 5, login.setRubyCount(10), cb));
		Assert.Equal((15, 10), (u.InvenSlots[2], u.Ruby));

		// A reward with no CashManager or BonusManager in the scene goes to the totals.
		BonusManager.BonusCount = CashManager.GameEnchant = 0;
		// With no CashManager or BonusManager in the scene, the rewards go to the BonusCount and
		// GameEnchant totals: 3 and 4.
		LoginManager.AddItem((int)REWARD_ITEM.RIT_BONUS, 3);
		LoginManager.AddItem((int)CARDITEM.ICT_ENCHANT, 4);
		Assert.Equal((3, 4), (BonusManager.BonusCount, CashManager.GameEnchant));

		LoginManager.isLogin = false;
		bool bought = false;
		// Offline, the callback runs at once, and the local rows hold the current character 2 and
		// the character row 3, 1.
		login.BuyCharacter(2, 3, () => bought = true);
		Assert.True(bought);
		Assert.Equal(new object[] { 2L }, LocalRow("_curCharInfo"));
		Assert.Equal(new object[] { 3L, 1L }, LocalRow("_characterInfo"));
	}

	[Fact]
	public void EquipmentPartsAndCargoChangesReachTheServersRecord()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "equip01");
		UserRecord u = server.Record("equip01");

		// Bought parts join their type's inventory; the replies carry no callback.
		login.BuyEquipment(login.setRubyCount(30), login.setGoldCount(800), 0, "b01");
		login.BuyEquipment(login.setRubyCount(29), login.setGoldCount(700), 7);
		login.LotteryEquipment(new ushort[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 1, "w01");
		login.LotteryEquipment(new ushort[] { 5, 2, 3, 4, 5, 6, 7, 8 }, 9);
		Assert.True(FrameLoop.RunUntil(() => u.Cards[0] == 5));
		Assert.Equal(("b01", "w01", 29, 700u), (u.Inven[0], u.Inven[1], u.Ruby, u.Gold));

		CashManager.GameEnchant = 12;
		// The inventory string for type 0 is replaced, and the record's enchant is the game's 12.
		Done(cb => login.EnchantEquipment(0, "b01", "b01;b02", cb));
		Assert.Equal(("b01;b02", 12), (u.Inven[0], u.Enchant));
		CashManager.GameDiamond = 29;
		// The record ends at ruby 25, which is the 29 set here less the 4 passed.
		Done(cb => login.SetEquipColor(1, "w01", "w01;w02", 4, cb));
		Assert.Equal(("w01;w02", 25), (u.Inven[1], u.Ruby));
		// Breaking b02 has no callback. The wait on enchant 13 comes first, then inventory 0 is
		// checked, now "b01".
		login.BreakEquip(13, 0, "b02");
		Assert.True(FrameLoop.RunUntil(() => u.Enchant == 13));
		Assert.Equal("b01", u.Inven[0]);

		// Whole sets: the inventories, then the parts in use, then the callback.
		bool isSet = false;
		// Each array is a type's current part, then its inventory. The fourth type is left as ""
		// in both lists.
		login.SetAllPartsInfo(new[] { "b01", "b01;b03" }, new[] { "w02", "w01;w02" }, new[] { "o01", "o01" }, () => isSet = true);
		Assert.True(FrameLoop.RunUntil(() => isSet));
		Assert.Equal(new[] { "b01", "w02", "o01", "" }, u.CurParts);
		Assert.Equal(new[] { "b01;b03", "w01;w02", "o01", "" }, u.Inven);

		// One type at a time, paid with gold (u32) or ruby (u16) or not paid.
		Done(cb => login.SetPartsInfo(2, "o02", "o01;o02", cb));
		// SetPartsInfo1 pays in gold and SetPartsInfo2 pays in ruby. The record ends with the gold
		// value 600 sent.
		Done(cb => login.SetPartsInfo1(1, "w01", "w01", 1, login.setGoldCount(600), cb));
		Assert.Equal(600u, u.Gold);
		Done(cb => login.SetPartsInfo2(0, "b03", "b03", 2, login.setRubyCount(20), cb));
		Assert.Equal(new[] { "b03", "w01", "o02", "" }, u.CurParts);
		Assert.Equal(new[] { "b03", "w01", "o01;o02", "" }, u.Inven);
		Assert.Equal(20, u.Ruby);
		// These two calls have no callback. Their effects are checked only after the awaited calls
		// that follow them.
		login.SetCurrentParts(3, "s01");
		login.SetPartsInven(3, "s01;s02");
		Done(cb => login.SetPartsInven1(1, "w01;w03", 1, login.setGoldCount(500), cb));
		Done(cb => login.SetPartsInven2(2, "o03", 2, login.setRubyCount(18), cb));
		Assert.Equal(("s01", "s01;s02", "w01;w03", "o03"), (u.CurParts[3], u.Inven[3], u.Inven[1], u.Inven[2]));
		Assert.Equal((500u, 18), (u.Gold, u.Ruby));

		// Hangar slots: all set, then one bought.
		login.SetCargoInfo(new ushort[] { 1, 1, 0 });
		Done(cb => login.BuyCargo(2, 1, login.setRubyCount(15), login.setGoldCount(450), cb));
		Assert.Equal(new ushort[] { 1, 1, 1 }, u.Cargo[0..3]);
		Assert.Equal((15, 450u), (u.Ruby, u.Gold));
	}

	[Fact]
	public void DiceMissionsAndTheirRewardsReachTheServersRecordAndOfflineTheItemsAreSaved()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "dice01");
		UserRecord u = server.Record("dice01");

		// Dice 3, the five item counts, ruby 6, gold 120 and enchant 4 all land in the record.
		Done(cb => login.SaveDiceReward(3, new ushort[] { 1, 0, 2, 0, 1 }, login.setRubyCount(6), login.setGoldCount(120), 4, cb));
		Assert.Equal(new ushort[] { 1, 0, 2, 0, 1 }, u.Items);
		Assert.Equal((3, 6, 120u, 4), (u.Dice, u.Ruby, u.Gold, u.Enchant));
		Done(cb => login.SaveDiceCardReward(2, 5, 7, cb));
		Assert.Equal((2, 7), (u.Dice, u.Cards[5]));
		// DailyDiceCount stores the dice count given, 1, in place of the earlier value.
		Done(cb => login.DailyDiceCount(1, cb));
		Assert.Equal(1, u.Dice);
		// The mission status follows the first argument, 1 and then 3. Each reward pays in the
		// currency it was given.
		Done(cb => login.GetDailyReward(1, 3, login.setGoldCount(220), cb));
		Assert.Equal((1, 220u), (u.DayMissionStatus, u.Gold));
		Done(cb => login.GetDailyReward(3, 2, login.setRubyCount(9), cb));
		Assert.Equal((3, 9), (u.DayMissionStatus, u.Ruby));

		// The total missions saved on the server come back after a load.
		new GameObject("GiftManager").AddComponent<GiftManager>();
		MissionManager missions = new GameObject("MissionManager").AddComponent<MissionManager>();
		// Sixteen missions: even indexes complete, and multiples of four rewarded. They are saved,
		// cleared, then loaded again.
		for (int i = 0; i < 16; i++)
			missions.m_listTotal.Add(new Mission { _bComplete = i % 2 == 0, _bGetReward = i % 4 == 0 });
		login.SetMissionInfo();
		missions.m_listTotal.ForEach(m => { m._bComplete = false; m._bGetReward = false; });
		login.GetMissionInfo();
		// Waiting on index 14, the highest even index, makes sure the loaded flags have arrived
		// before the loop checks indexes 0 to 14.
		Assert.True(FrameLoop.RunUntil(() => missions.m_listTotal[14]._bComplete));
		for (int i = 0; i < 15; i++)
			Assert.Equal((i % 2 == 0, i % 4 == 0), (missions.m_listTotal[i]._bComplete, missions.m_listTotal[i]._bGetReward));
		Assert.False(missions.m_listTotal[15]._bComplete);

		LoginManager.isLogin = false;
		bool saved = false;
		// Offline, the callback runs at once, and the item counts 5, 4, 3, 2, 1 go to the local
		// _itemInfo row.
		login.SaveDiceReward(4, new ushort[] { 5, 4, 3, 2, 1 }, 0, 0, 0, () => saved = true);
		Assert.True(saved);
		Assert.Equal(new object[] { 5L, 4L, 3L, 2L, 1L }, LocalRow("_itemInfo"));
	}

	// A race result as the result screen fills it: 30 bytes of missions, the game's counts.
	static _GAMEEND_REQ RaceResult(uint score, ushort ruby, uint gold, ushort wing)
	{
		return new _GAMEEND_REQ {
			m_nScore = score, m_sRubyCount = ruby, m_nGoldCount = gold, m_sWingCount = wing,
			m_sItemCount = new ushort[5], m_sCharacterEXP = 40, m_sMapCount = 2,
			m_sMapInfo = new[] { new _MAP_INFO { m_sOpenStatus = 2 }, new _MAP_INFO { m_sOpenStatus = 1 } },
			m_szMission = new byte[30], m_nDistance = 1500, m_sCardCount = new ushort[8] };
	}

	[Fact]
	public void GameStartsAndEndsBringBackTheWingsAndChargeTime()
	{
		FrameLoop.Reset();
		// The record is seeded before the login so that the login reads wing 5 and a charge time
		// of 120.
		UserRecord u = server.Record("play01");
		u.Wing = 5;
		u.ChargingTime = 120;
		LoginManager login = TestScene.GuestLogin(server, "play01");
		ItemManager items = new GameObject("ItemManager").AddComponent<ItemManager>();
		// After GameStart the record holds 2, 2, 1, 0, 0. The used item drops from 3 to 2, the
		// unused one stays 2, and the used special skill stays 1.
		items.items = new[] { new EffectItem { _value = 3, _isUsed = true }, new EffectItem { _value = 2 },
			new EffectItem { _value = 1, _isUsed = true, _type = eItemType.SpecialSkill }, new EffectItem(), new EffectItem() };
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.m_strGameScene = "Scene_game";
		new GameObject("FriendManager").AddComponent<FriendManager>();

		// A race costs a wing; the used item is spent, not the special skill.
		login.GameStart();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_game"));
		// A race costs a wing, so 5 becomes 4, and the charge time 120 comes from the record.
		Assert.Equal((4, 120), (TicketCheck.getTicket, TicketCheck.g_nSecond));
		Assert.Equal(new ushort[] { 2, 2, 1, 0, 0 }, u.Items);

		// The end brings the gift box, the wings and the next result step.
		GiftManager gifts = new GameObject("GiftManager").AddComponent<GiftManager>();
		ResultManager result = new GameObject("ResultManager").AddComponent<ResultManager>();
		// The gift and the new charge time are on the record before GameEnd, so its reply carries
		// them back.
		u.Gifts.Add(new Gift { From = "friendzz", Type = 1, Count = 2, Date = "20240101120000" });
		u.ChargingTime = 90;
		login.GameEnd(RaceResult(1200, 8, 300, 4));
		// The result step goes to 1 after GameEnd, to 2 after GameEndSingle, and to 3 after
		// GiveUpGame.
		Assert.True(FrameLoop.RunUntil(() => result.m_nStep == 1));
		Assert.Equal((1200u, 8, 300u, (ushort)2), (u.MaxScore, u.Ruby, u.Gold, u.Maps[0]));
		Assert.Equal((4, 90), (TicketCheck.getTicket, TicketCheck.g_nSecond));
		Assert.Equal(Padded("friendzz"), Assert.Single(gifts.MyGiftList).m_strFriendID);
		login.GameEndSingle(RaceResult(1300, 9, 310, 4));
		Assert.True(FrameLoop.RunUntil(() => result.m_nStep == 2));
		Assert.Equal((1300u, 9), (u.MaxScore, u.Ruby));
		Done(cb => login.GiveUpGame(cb));
		Assert.Equal(3, result.m_nStep);

		// Shmup: started, skipped with gold, ended, given up; each brings the wings back.
		Done(cb => login.ShmupGameStart(2, cb));
		// Both wing values are 2 after the Shmup start. The skip then leaves 1 ticket and the gold
		// value sent.
		Assert.Equal((2, 2), (u.Wing, TicketCheck.getTicket));
		Done(cb => login.ShmupGameSkip(1, login.setGoldCount(280), cb));
		Assert.Equal((1, 280u), (TicketCheck.getTicket, u.Gold));
		// The record's wing is raised to 6 so the ShmupGameEnd reply brings 6 back into getTicket.
		u.Wing = 6;
		_SHMUP_GAMEEND_DATA shmup = new _SHMUP_GAMEEND_DATA { m_sMapNum = 3, m_sGameCount = 2, bSuccess = true,
			m_sRubyCount = login.setRubyCount(11), m_nGoldCount = login.setGoldCount(260), isSpecialParts = true, partsSize = 3, strPartsInven = "s09" };
		Done(cb => login.ShmupGameEnd(shmup, cb));
		Assert.Equal((2, 11, 260u, "s09", 6), (u.ShmupMaps[3], u.Ruby, u.Gold, u.Inven[3], TicketCheck.getTicket));
		// The second end, called with the extra flag true, leaves TotalClearShmup at 2.
		Done(cb => login.ShmupGameEnd(shmup, cb, true));
		Assert.Equal(2, u.TotalClearShmup);

		// Giving up while a legend gift is being paid: each reply runs its own callback once.
		int gaveUp = 0, paid = 0;
		login.ShmupGameGiveUp(1, () => gaveUp++);
		login.PayGift(1, () => paid++);
		// Both requests are in flight together. After both callbacks, 10 more frames must not run
		// either callback a second time.
		Assert.True(FrameLoop.RunUntil(() => gaveUp + paid == 2));
		FrameLoop.Run(10);
		Assert.Equal((1, 1, 1), (gaveUp, paid, (int)u.LegendGifts[0]));
	}

	[Fact]
	public void AccountLinksAreKeptByTheServerAndFoundBothWays()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "links01");

		// Registering answers 1, and the link is then found both ways. An id that is not linked
		// gives "".
		Assert.Equal(1, Reply<short>(cb => login.RegisterFacebook("links01", "fb1001", v => cb(v))));
		Assert.Equal("fb1001", Reply<string>(cb => login.FindFacebookID("links01", v => cb(v))));
		Assert.Equal("links01", Reply<string>(cb => login.FindUID("fb1001", v => cb(v))));
		Assert.Equal("", Reply<string>(cb => login.FindUID("fb9999", v => cb(v))));
		// GetNewUID returns a uid that FindUID then finds for fb2002.
		string uid = Reply<string>(cb => login.GetNewUID("links01", "fb2002", v => cb(v)));
		Assert.Equal(uid, Reply<string>(cb => login.FindUID("fb2002", v => cb(v))));

		// China id: registered, then found.
		Assert.Equal(1, Reply<int>(cb => login.RegisterChinaID("cn01", "pw", v => cb(v))));
		Assert.Equal(1, Reply<int>(cb => login.FindChinaID("cn01", "pw", v => cb(v))));

		// The profile string is split on ';' into nick, image and show flag. The trailing 1 is
		// stored as ShowProfile true.
		Done(cb => login.setProfile(new ProfileData("Nick;http://img/1;1").GetStringALL(), cb));
		Assert.Equal(("Nick", "http://img/1", true), (server.Record("links01").Nick, server.Record("links01").Image, server.Record("links01").ShowProfile));
	}

	[Fact]
	public void BannerCouponOptionsAndAdRewardsComeFromTheServer_AndTheFreeGiftFollowsTheOptions()
	{
		FrameLoop.Reset();
		// The server settings are changed before the login, so the coupon event and the one-ad
		// limit apply to this player.
		server.Settings.CouponEvent = true;
		server.Settings.AdMaxCount = 1;
		LoginManager login = TestScene.GuestLogin(server, "options01");

		Assert.True(Reply<bool>(cb => login.GetBannerInfo(v => cb(v))));
		// SetBannerInfo(false) answers false, and the next GetBannerInfo also reads false.
		Assert.False(Reply<bool>(cb => login.SetBannerInfo(false, v => cb(v))));
		Assert.False(Reply<bool>(cb => login.GetBannerInfo(v => cb(v))));
		StartManager.g_bCouponEvent = false;
		login.GetCouponEvent();
		Assert.True(FrameLoop.RunUntil(() => StartManager.g_bCouponEvent));

		// Options at the client's version: card prices (ruby-coded), the ad limits and the free gift kind.
		Assert.True(Reply<bool>(cb => login.GetOptionSetting(v => cb(v))));
		// The card price is coded like a ruby count, and getRubyCount decodes card 5's price to
		// 45.
		Assert.Equal(45, login.getRubyCount((ushort)login.GetCardPrice(5)));
		// The option reply stores an ad interval of 3, the server's AdMaxCount of 1, and 5 in
		// these preferences.
		Assert.Equal((3, 1, 5), (PlayerPrefs.GetInt("DayAdInterval"), PlayerPrefs.GetInt("DayAdMaxCnt"), PlayerPrefs.GetInt("MaxForRAD")));
		Assert.True(Reply<bool>(cb => login.RewardADsSend(v => cb(v))));
		// With a limit of one ad, the first reward report is accepted and the second is refused.
		Assert.False(Reply<bool>(cb => login.RewardADsSend(v => cb(v))));

		// A timed free gift: ready at first, then again after six hours (this reply sets no hours).
		Assert.True(login.CheckFreeGift());
		Assert.Equal(new[] { "READY" }, login.RemainFreeGift());
		login.UpdateFreeGift();
		Assert.False(login.CheckFreeGift());
		// Just after UpdateFreeGift the remaining time reads 05:59:xx. The local notification is
		// set 6 × 3,600,000 = 21,600,000 ms ahead.
		Assert.StartsWith("05:59:", login.RemainFreeGift()[0]);
		Assert.Equal(6 * 3600000, Assert.Single(NativePlugins.LocalNotifications).DelayMilliseconds);
	}

	// A paid order from the billing stand-in (the game not listening); its receipt as the client sends it.
	static string PaidOrder(string sku)
	{
		// Sets a listener, opens the billing, and makes the next purchase succeed. The receipt
		// returned is the second dot-separated part of the last owned order's id.
		GoogleIAB.listener = new IABListener();
		GoogleIAB.init(GoogleIAB.StorePublicKey);
		GoogleIAB.TestSetNextPurchaseSucceeds();
		GoogleIAB.purchaseProduct(sku);
		return GoogleIAB.OwnedPurchases[GoogleIAB.OwnedPurchases.Count - 1].orderId.Split('.')[1];
	}

	[Fact]
	public void PurchasesArePaidOnlyWithAReceiptOfAnOrderTheBillingWasPaidFor()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "pay01");
		// A pack of 100 rubies on top of the 3 set here is expected to make 103.
		InAppInfo pack = new InAppInfo { _ItemCode = eItemCode.InApp_Ruby_02, _ItemValue = 100, _InAppValue = 1 };
		CashManager.GameDiamond = 3;

		// A made-up receipt is refused; without one the purchase is not paid.
		login.InAppResult("0000-0000-9999", pack);
		Assert.True(FrameLoop.RunUntil(() => login.m_objCenter.GetComponentInChildren<MyPopupDialog>() != null));
		// The refused receipt's popup shows the verify error text formatted with "0".
		Assert.Equal(string.Format(Localization.instance.Get("INAPP_VERIFY_ERROR_TEXT"), "0"), login.m_objCenter.GetComponentInChildren<MyPopupDialog>().m_uiText.text);
		Assert.False(Reply<bool>(cb => login.SetPayREQ(1002, 1, v => cb(v))));
		Assert.Equal(3, CashManager.GameDiamond);

		// A paid order's receipt passes once, and the purchase after it is paid: the first one adds the pack.
		string receipt = PaidOrder("ruby_100");
		Assert.Equal(1, Reply<short>(cb => login.PayReceiptCheck(receipt, v => cb(v))));
		login.NoReceiptIapResult(pack);
		Assert.True(FrameLoop.RunUntil(() => CashManager.GameDiamond == 103));
		// The same receipt checked a second time answers 0, so each receipt passes only once.
		Assert.Equal(0, Reply<short>(cb => login.PayReceiptCheck(receipt, v => cb(v))));

		// Packages carry the receipt; a gift box sends only the ruby total.
		(bool, int[]) paid = Reply<(bool, int[])>(cb => login.SetPayREQ(PaidOrder("package_1"), 1500, 1, (p, cards) => cb((p, cards))));
		// The package purchase, with its paid receipt, is paid and returns 4 cards.
		Assert.Equal((true, 4), (paid.Item1, paid.Item2.Length));
		CashManager.GameDiamond = 40;
		paid = Reply<(bool, int[])>(cb => login.SetPayREQ("0000-0000-9999", 2001, 0, (p, cards) => cb((p, cards))));
		Assert.Equal((false, null), paid);
		// The gift box is refused with no cards. The server's ruby is the game's 40, sent as the
		// total.
		Assert.Equal(40, server.Record("pay01").Ruby);

		// A guest's purchase report is kept, answered unpaid, and the connection is closed.
		LoginManager.isLogin = false;
		// The guest report answers false, and the server keeps its ruby total of 40 in
		// GuestPurchases.
		Assert.False(Reply<bool>(cb => login.SetPayREQ(1002, 1, v => cb(v))));
		Assert.Equal(40, server.GuestPurchases[0].Ruby);
	}

	[Fact]
	public void APromotedAppInstalledFromTheStoreIsRewardedOnceOnResume()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "promo01");
		PromotionInfo installed = new PromotionInfo { Index = 1, Name = "A", PackageName = "com.a" };
		PromotionInfo other = new PromotionInfo { Index = 2, Name = "B", PackageName = "com.b" };
		// isAvailible turns true once a reward is paid, as the wait below shows. So the third
		// entry counts as rewarded, and com.a is installed, which leaves only "other" to show.
		login.m_Promotions.AddRange(new[] { installed, other, new PromotionInfo { Index = 3, PackageName = "com.c", isAvailible = true } });
		NativePlugins.InstalledPackages.Add("com.a");

		// The one to show is neither rewarded nor installed; an installed one is launched.
		Assert.Same(other, login.RandomPromotion());
		Assert.Equal((true, false), (login.CheckCrossPromotion(installed), login.CheckCrossPromotion(other)));
		login.StartPromotion(installed);
		Assert.Equal("com.a", Assert.Single(NativePlugins.LaunchedPackages));
		login.StartPromotion(other);
		// An app that is not installed opens its store page, built from its package name, instead
		// of launching.
		Assert.Equal("market://details?id=com.b", Assert.Single(Application.OpenedURLs));

		// Back in the game with the app installed: the reward popup, then the rubies on the server.
		CashManager.GameDiamond = 10;
		NativePlugins.InstalledPackages.Add("com.b");
		// A resume with com.b now installed shows the reward popup. After OK the game and the
		// server both hold 10 + 2 = 12, and the Promotion preference is gone.
		login.SendMessage("OnApplicationPause", false);
		MyPopupDialog popup = login.m_objCenter.GetComponentInChildren<MyPopupDialog>();
		Assert.Equal(Localization.instance.Get("CROSS_PROMOTION_REWARD_TEXT"), popup.m_uiText.text);
		UICamera.Click(popup.m_objOK);
		Assert.True(FrameLoop.RunUntil(() => other.isAvailible));
		Assert.Equal((12, 12, false), (CashManager.GameDiamond, server.Record("promo01").Ruby, PlayerPrefs.HasKey("Promotion")));
		// A second resume finds nothing left to reward and shows no popup.
		login.SendMessage("OnApplicationPause", false);
		Assert.Null(login.m_objCenter.GetComponentInChildren<MyPopupDialog>());
	}

	[Fact]
	public void LocalSavesKeepFriendsAndTheOfflineItemMapAndShmupRecords()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.MakeLoginManager();
		FacebookManager.Instance._userId = "fb1";
		login.m_strMyId = "me";
		// The player's own padded id is dropped, and u2 comes back without padding.
		login.SaveFriendList(new[] { new _FRIEND_INFO { m_strFriendID = Padded("me") }, new _FRIEND_INFO { m_strFriendID = Padded("u2") } });
		Assert.Equal(new[] { "u2" }, login.LoadFriendList());
		login.SaveProfile(new ProfileData { _strNickName = "Nick", _strThumbnail = "http://img/me", _bShow = true });
		// DeleteAllFile removes the friend list, but the saved profile still loads.
		login.DeleteAllFile();
		Assert.Null(login.LoadFriendList());
		ProfileData loaded = login.LoadProfile();
		Assert.Equal(("Nick", "http://img/me", true), (loaded._strNickName, loaded._strThumbnail, loaded._bShow));

		// The local database starts empty: the first save adds the default row, later ones change it.
		login.SetLocalItemInfo(4, 7);
		login.SetLocalItemInfo(0, 3);
		// Slot 4 is set to 7, then slot 0 to 3. The first save adds the default row and the second
		// changes it, giving 3, 0, 0, 0, 7.
		Assert.Equal(new object[] { 3L, 0L, 0L, 0L, 7L }, LocalRow("_itemInfo"));
		MapManager maps = new GameObject("MapManager").AddComponent<MapManager>();
		maps.m_Maps.AddRange(new[] { new MapInfo { _bOpen = true, _bBossClear = true }, new MapInfo { _bOpen = true }, new MapInfo() });
		login.SetLocalMapInfo();
		// An open map with its boss cleared saves 2, an open map saves 1, and a closed map saves
		// 0.
		Assert.Equal(new object[] { 2L, 1L, 0L, 0L }, LocalRow("_mapInfo")[0..4]);
		login.SetLocalShmupInfo(2, 5);
		// SetLocalShmupInfo(2, 5) puts 5 in the third column, leaving the first two at 0.
		Assert.Equal(new object[] { 0L, 0L, 5L }, LocalRow("_mapShmupInfo")[0..3]);
	}

	[Fact]
	public void SocialReportsNeedASignedInPlayer_AndARewardedAdPaysOnlyWhenFinished()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.MakeLoginManager();
		// reported starts true, so the false check proves the callback ran with false.
		bool answered = false, reported = true;
		login.SocialAuthenticate(() => answered = true);
		login.SetLevelAchievement(10, ok => reported = ok);
		login.SetSocialScore(100);
		// With no signed-in player, authentication still calls back, but nothing is reported.
		Assert.Equal((true, false, 0), (answered, reported, Social.ReportedProgress.Count + Social.ReportedScores.Count));

		// A player name makes the later authentication succeed, so the reports that follow are
		// recorded.
		Social.TestPlayerName = "Player";
		login.SocialAuthenticate();
		login.SetSocialScore(1200);
		login.SetSocialDistance(3400);
		login.SetPlayAchievement(1);
		login.SetTanAchievement();
		login.SetLevelAchievement(10);
		login.SetStageAchievement(5);
		login.SetMissionAchievement(25);
		Assert.Equal(new[] { 1200L, 3400L }, Social.ReportedScores.ConvertAll(p => p.Value));
		// Five of the achievement calls report 100 on a non-empty key.
		Assert.Equal(5, Social.ReportedProgress.FindAll(p => p.Key.Length > 0 && p.Value == 100.0).Count);

		// Interstitials: none on a low-memory device; otherwise shown, then the hide callback.
		int hidden = 0;
		NativePlugins.LowMemory = true;
		login.ShowAD(1, () => hidden++);
		NativePlugins.LowMemory = false;
		Advertisement.TestAdReady = true;
		login.ShowAD(1, () => hidden++);
		// On a low-memory device no ad is shown, yet the hide callback still runs. That makes two
		// callbacks and one ad shown.
		Assert.Equal((2, 1), (hidden, Advertisement.Shown.Count));

		// Rewarded video: skipped (1) gives no reward, finished (2) does; each goes to analytics.
		login.InitUnityAD();
		Assert.Equal("UNITY_ADS_GAME_ID_ANDROID", Advertisement.gameId);
		Advertisement.TestAdResult = ShowResult.Skipped;
		// The callback is passed by name. A skipped video answers 1 and a finished one answers 2,
		// and each sends one analytics event.
		Assert.Equal(1, Reply<int>(cb => login.ShowADwithReward(callback: cb)));
		Advertisement.TestAdResult = ShowResult.Finished;
		Assert.Equal(2, Reply<int>(cb => login.ShowADwithReward(callback: cb)));
		Assert.Equal(2, GoogleAnalytics.Events.Count);
		Assert.False(login.m_objLoading.activeSelf);
	}

	[Fact]
	public void PushNotificationsFollowThePlayersChoice_AndTheDeviceTokenIsPostedToTheRegistrationServer()
	{
		FrameLoop.Reset();
		using WebServer push = WebServer.Start(0, "/Register", "OK");
		LoginManager login = TestScene.MakeLoginManager();
		login.gcmSenderIDs = new[] { "sender1" };
		login.m_strMyId = "push01";
		login.InitNotification();
		Assert.Equal((true, "sender1", true), (NativePlugins.PushEnabled, NativePlugins.PushSenderIds[0], login.GetNotificationState()));
		// Turning notifications off stores -1 under Notify, and the next InitNotification leaves
		// push disabled.
		login.SetNotification(false);
		login.InitNotification();
		Assert.Equal((false, -1), (NativePlugins.PushEnabled, PlayerPrefs.GetInt("Notify")));

		login.m_strNotifyURL = push.Url;
		login.SetNotifyToken("token-1");
		// Registering with an empty token posts nothing. Only the token-1 registration reaches the
		// server, with the player id, os_type 2 and recv_on 1.
		login.StartCoroutine(login.RegisterDevice(""));
		login.StartCoroutine(login.RegisterDevice("token-1"));
		Assert.True(FrameLoop.RunUntil(() => PlayerPrefs.HasKey("RegistNotify")));
		Dictionary<string, string> form = Assert.Single(push.Forms);
		Assert.Equal(("push01", "token-1", "2", "1"), (form["phone"], form["token"], form["os_type"], form["recv_on"]));
	}

	[Fact]
	public void AReportMailTakesThePasswordFromItsServerAndSendsTheLogOverTls()
	{
		FrameLoop.Reset();
		using WebServer password = WebServer.Start(0, "/game/cs/pw", "pw-from-server");
		using MailServer mail = MailServer.Start(0, "reports@support.example", "pw-from-server");
		// The mail server accepts only the password that the web server hands out. Trusting its
		// certificate lets the TLS connection go through.
		mail.TrustCertificate();
		LoginManager login = TestScene.MakeLoginManager();
		login.m_strMyId = "mail01";
		login.m_strReportPasswordURL = password.Url;
		login.m_strReportSmtpHost = "127.0.0.1";
		login.m_nReportSmtpPort = mail.Port;
		// Logged with tag L, this line must appear in the attachment as "[L] what happened".
		Log.log("what happened", "L");

		// The report answers 1, 0, sends one mail to the address the mail server was started with,
		// and hides the loading object.
		Assert.Equal(new[] { 1, 0 }, Reply<int[]>(cb => login.Question_QA_Log(r => cb(r))));
		MailServer.Mail sent = Assert.Single(mail.Inbox);
		Assert.Equal("reports@support.example", Assert.Single(sent.To));
		Assert.Contains("ID : mail01", sent.Data);
		Assert.Contains("_mail01_Facebook_(1.0.0).txt", sent.Data);
		// Takes the text from 10 characters past "attachment" up to the next "--" boundary, drops
		// the CRLFs, and Base64-decodes it.
		string attached = sent.Data.Substring(sent.Data.IndexOf("attachment") + 10).Split("--")[0].Replace("\r\n", "");
		Assert.Contains("[L] what happened", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(attached)));
		Assert.False(login.m_objLoading.activeSelf);
	}

	[Fact]
	public void ARootedDeviceOrAHackToolIsToldLocallyAndReportedToTheServer()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.GuestLogin(server, "root01");
		Assert.False(login.CheckTools());
		// A clean device passes CheckTools, and the server answers 0.
		Assert.Equal(0, Reply<short>(cb => login.CheckRootProtocol(v => cb(v))));

		NativePlugins.HackToolName = "SpeedTool";
		NativePlugins.Rooted = true;
		// With both a hack tool and root set, the server answers 3.
		Assert.Equal(3, Reply<short>(cb => login.CheckRootProtocol(v => cb(v))));

		// Locally: the root popup first (the login test shows each popup quitting the game).
		Assert.True(login.CheckTools());
		Assert.Equal(Localization.instance.Get("ROOT_USER_TEXT"), login.m_objCenter.GetComponentInChildren<MyPopupDialog>().m_uiText.text);
	}
}
