/*
 * Checks LoginManager's own helpers against the scene objects they drive. They are the error popup
 * placed under m_objCenter, AddItem routing reward codes into the CashManager and TicketCheck
 * totals and labels, and LoadFriendInfo building FriendManager's ranked list. Each test resets the
 * frame loop and creates only the GameObjects it needs.
 */
using ProtocolBufferData;
using UnityEngine;
using Xunit;

// The game's managers and popups as LoginManager's own code drives them.
public class ManagersTests
{
	[Fact]
	public void AnErrorPopupShowsItsTextsWithTheValuesAndAButtonRunsOnlyItsCallbackThenCloses()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.MakeLoginManager();
		int ok = 0, cancel = 0;
		// The trailing "7" is formatted into the localized _TEXT entry for the code. The title
		// comes from the code's _TITLE entry.
		login.ShowErrorMessage("INAPP_VERIFY_ERROR", () => ok++, () => cancel++, "7");
		MyPopupDialog popup = login.m_objCenter.GetComponentInChildren<MyPopupDialog>();
		Assert.Equal(Localization.instance.Get("INAPP_VERIFY_ERROR_TITLE"), popup.m_uiTitle.text);
		Assert.Equal(string.Format(Localization.instance.Get("INAPP_VERIFY_ERROR_TEXT"), "7"), popup.m_uiText.text);
		Assert.True(UICamera.Click(popup.m_objCancel));
		FrameLoop.Step();
		Assert.Equal((0, 1), (ok, cancel));
		// The == here is Unity's overloaded equality, which is true once the object is destroyed.
		// A plain reference check would not see that.
		Assert.True(popup == null);

		// A code the table does not hold shows nothing.
		login.ShowErrorMessage("NO_SUCH_CODE", () => ok++, null);
		Assert.Null(login.m_objCenter.GetComponentInChildren<MyPopupDialog>());
	}

	[Fact]
	public void RewardsGoToTheirBalancesWithTheRubyOfThePacketsOriginTypeAndTheLabelsFollow()
	{
		FrameLoop.Reset();
		CashManager cash = new GameObject("CashManager").AddComponent<CashManager>();
		cash.m_uiDiamondLabel = new GameObject("Diamond").AddComponent<UILabel>();
		cash.m_uiCoinLabel = new GameObject("Coin").AddComponent<UILabel>();
		// From these start values the expected results are: diamonds 5+10 = 15, coins 0+500 = 500,
		// tickets 1+3 = 4 from the RIT_RANDOMCARD reward, and 2 ICT_RANDOMCARD_A in card count 4.
		// Each label shows its new total.
		CashManager.GameDiamond = 5;
		CashManager.GameCoin = 0;
		CashManager.RandomCardA = 0;
		TicketCheck.getTicket = 1;

		LoginManager.AddItem((int)IPACKET_ITEM_ORGIN_TYPE.RUBY, 10);
		LoginManager.AddItem((int)REWARD_ITEM.RIT_GOLD, 500);
		LoginManager.AddItem((int)REWARD_ITEM.RIT_RANDOMCARD, 3);
		LoginManager.AddItem((int)CARDITEM.ICT_RANDOMCARD_A, 2);

		Assert.Equal((15, "15"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text));
		Assert.Equal((500, "500"), (CashManager.GameCoin, cash.m_uiCoinLabel.text));
		Assert.Equal(4, TicketCheck.getTicket);
		Assert.Equal(2, cash.GetCardCount(4));
	}

	[Fact]
	public void TheFriendListKeepsThePlayerAndTheFriendsWhoPlayOrderedByScore()
	{
		FrameLoop.Reset();
		LoginManager login = TestScene.MakeLoginManager();
		FriendManager friends = new GameObject("FriendManager").AddComponent<FriendManager>();
		FacebookManager facebook = FacebookManager.Instance;
		facebook.appFriends.Add(new FacebookManager.Friend { uID = "u2", userid = "fb2", nickname = "Two" });
		facebook.appFriends.Add(new FacebookManager.Friend { uID = "u3", userid = "fb3", nickname = "Three" });
		facebook._userName = "Player";
		login.m_strMyId = "me";
		RankList.refreshFriend = false;

		// The ids are NUL-padded as the server sends them. u4 is not in appFriends and must be
		// dropped. "me" matches m_strMyId, so it becomes the player named with _userName. The rest
		// sort by score, 90, 50, 10. Two's recvGiftOn false shows as _bBlockedMessage.
		login.LoadFriendInfo(new[] {
			new _FRIEND_INFO { m_strFriendID = "me\0\0", m_nScore = login.setMyScore(50), recvGiftOn = true },
			new _FRIEND_INFO { m_strFriendID = "u2\0\0", m_nScore = login.setMyScore(90), recvGiftOn = false },
			new _FRIEND_INFO { m_strFriendID = "u3\0\0", m_nScore = login.setMyScore(10), recvGiftOn = true },
			new _FRIEND_INFO { m_strFriendID = "u4\0\0", m_nScore = login.setMyScore(70) } });

		Assert.Equal(new[] { "Two", "Player", "Three" }, friends.m_listFriends.ConvertAll(f => f._strName));
		Assert.Equal(new[] { 90, 50, 10 }, friends.m_listFriends.ConvertAll(f => f.score));
		Assert.True(friends.m_listFriends[1]._isPlayer);
		Assert.True(friends.m_listFriends[0]._bBlockedMessage);
		Assert.True(RankList.refreshFriend);
	}
}
