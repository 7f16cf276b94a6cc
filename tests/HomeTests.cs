/*
 * Runs the home scene's jobs against a GameServer. Each test seeds a user's UserRecord, logs that
 * user in as a guest through Home, builds the popups the job reads out of GameObjects that start
 * inactive, and then sends the message a tap would send. It steps FrameLoop until a label, a flag
 * or a record changes. The asserts check both sides: the client's labels, PlayerPrefs and
 * CashManager totals, and the server's UserRecord. Every test begins with FrameLoop.Reset because
 * the engine world is one process-wide world. The server field is created with each test instance,
 * so records do not carry from one test to the next.
 */
using System.Collections.Generic;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using static TestScene;

// The home screen's jobs after a guest login against the server stand-in on loopback.
public class HomeTests : System.IDisposable
{
	readonly GameServer server = GameServer.Start(0);

	/// <summary>
	/// xUnit calls Dispose after each test, so the server and every record seeded on it are dropped
	/// before the next test builds its own.
	/// </summary>
	public void Dispose()
	{
		server.Stop();
	}

	// Logs the user in as a guest (the title scene's managers first: four maps, six special maps of
	// three plays a day), waits for the home scene and builds its menu.
	LoginManager Home(string id)
	{
		// InitFlag is called before any manager exists. The event test calls it again before
		// making a second StartManager, to play the next login.
		StartManager.InitFlag();
		Make<GiftManager>("GiftManager");
		Make<FriendManager>("FriendManager");
		MapManager maps = Make<MapManager>("MapManager");
		// The dungeon test raises this to 2 and lowers it to -1 to reach the other lock cases,
		// then puts it back to 1 before starting a game.
		maps.m_nLimitTanMap = 1;
		// There are six passes, one special map each, with three plays a day. Only the first four
		// passes also add a regular map, which gives four maps and six special maps.
		for (int i = 0; i < 6; i++)
		{
			if (i < 4) maps.m_Maps.Add(new MapInfo());
			maps.m_SpecialMaps.Add(new SpecialMapInfo { LimitCount = 3 });
		}
		Make<ItemManager>("ItemManager");
		// The login reads the record seeded before Home, so any field a test sets beforehand is
		// what the client loads.
		LoginManager login = TestScene.GuestLogin(server, id);
		// m_strGameScene is the scene the dungeon test waits for by name after StartGame.
		Make<MainMenu>("MainMenu").m_strGameScene = "Scene_game";
		return login;
	}

	/// <summary>
	/// Returns null while no dialog is up; the Facebook test polls on that.
	/// </summary>
	static MyPopupDialog Popup(LoginManager login) { return login.m_objCenter.GetComponentInChildren<MyPopupDialog>(); }

	/// <summary>
	/// A tap is simulated by sending OnClick to the OK or the Cancel button's object.
	/// </summary>
	static void Press(MyPopupDialog popup, bool ok) { (ok ? popup.m_objOK : popup.m_objCancel).SendMessage("OnClick"); }

	// A scene object that starts inactive (its scripts get no OnEnable until it is shown).
	static T Hidden<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// Deactivated before AddComponent so the component's Awake and OnEnable wait until the
		// test wires its fields and shows it.
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	// The 28-day attendance board: a tick and a glow per day, the button's label, the result dialog.
	static DailyPopup DailyBoard()
	{
		DailyPopup daily = Hidden<DailyPopup>("DailyPopup");
		// There is one tick object and one TweenScale glow for each of the 28 days. Ticks start
		// inactive, so the asserts can read which days the board marked.
		daily.m_objCheck = new GameObject[28];
		daily.m_objEffect = new UITweener[28];
		for (int i = 0; i < 28; i++)
		{
			daily.m_objCheck[i] = Make<Transform>("Check" + i, daily.gameObject).gameObject;
			daily.m_objCheck[i].SetActive(false);
			daily.m_objEffect[i] = Make<TweenScale>("Effect" + i, daily.gameObject);
		}
		daily.ButtonLabel = Make<UILabel>("ButtonLabel", daily.gameObject);
		daily.ResultPop = FrameLoop.Prefab(MyPopupDialog.Create(null).gameObject).GetComponent<MyPopupDialog>();
		return daily;
	}

	[Fact]
	public void DailyRewardIsClaimedOnceADayFromTheStartUpBoard()
	{
		FrameLoop.Reset();
		UserRecord u = server.Record("daily0001");
		// Yesterday's numbers: 3 plays used on special map 0, Distance 1500, Meteo 4 and mission
		// status 1. A login on a new day must clear them.
		u.Day = "000101";   // the last login was on an earlier day, which used up special map 0
		(u.ShmupMaps[0], u.Distance, u.Meteo, u.DayMissionStatus) = (3, 1500, 4, 1);
		Home("daily0001");
		DailyManager day = MissionManager.Instance._DailyManager;
		// The client gets all three plays back on special map 0, and its daily counters read zero.
		Assert.Equal((3, 0, 0, 0), (MapManager.Instance.m_SpecialMaps[0].getRemainCount, day.Distance, day.Meteo, day.MissionStatus));
		// The server record was reset as well, not only the client's copy.
		Assert.Equal((0, 0, 0, 0), (u.ShmupMaps[0], u.Distance, u.Meteo, u.DayMissionStatus));
		DailyPopup daily = DailyBoard();
		// Giving m_objDaily to a new StartManager is what brings the board up at start, so the
		// test waits on the label instead of calling ShowPopup.
		Make<StartManager>("StartManager").m_objDaily = daily.gameObject;
		// Wings before the claim; the claim must add exactly one.
		int wing = TicketCheck.getTicket;

		Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Get Reward"));
		// A "Get Reward" label and the first slot's glow mark today's claim as open.
		Assert.True(daily.m_objEffect[0].gameObject.activeSelf);
		// DailyAction on "Get Reward" claims the day. The label only turns to "Close" once the
		// server has answered.
		daily.SendMessage("DailyAction");
		Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Close"));
		Assert.Equal(wing + 1, TicketCheck.getTicket);
		Assert.True(daily.m_objCheck[0].activeSelf);
		Assert.False(daily.m_objEffect[1].gameObject.activeSelf);
		// Once the day is claimed the flag is gone, and the later same-day login asserts that it
		// stays gone.
		Assert.False(PlayerPrefs.HasKey("checkDailyFlag"));
		daily.SendMessage("DailyAction");
		Assert.False(daily.gameObject.activeSelf);

		// Opened again the same day from the menu: the day shows as taken and only Close is offered.
		daily.ShowPopup();
		// Five frames are enough for the reopened board to settle on "Close" without claiming
		// again.
		FrameLoop.Run(5);
		Assert.Equal("Close", daily.ButtonLabel.text);
		Assert.True(daily.m_objCheck[0].activeSelf);
		daily.SendMessage("DailyAction");
		Assert.False(daily.gameObject.activeSelf);
		// Shown again, not from the menu, with no ad due: Close closes it too.
		daily.gameObject.SetActive(true);
		daily.SendMessage("DailyAction");
		Assert.False(daily.gameObject.activeSelf);
		// Three closes and one claim leave exactly one attendance on the server.
		Assert.Equal(1, server.Record("daily0001").AttendCount);
		Assert.Empty(FrameLoop.Exceptions);

		// The next login the same day brings no board and keeps the day's plays.
		(u.ShmupMaps[0], u.Distance) = (1, 700);
		FrameLoop.Reset();
		Home("daily0001");
		Assert.False(PlayerPrefs.HasKey("checkDailyFlag"));
		Assert.Equal((2, 700), (MapManager.Instance.m_SpecialMaps[0].getRemainCount, MissionManager.Instance._DailyManager.Distance));
	}

	[Fact]
	public void DailyBoardStartsItsSecondRoundAfterDay28()
	{
		FrameLoop.Reset();
		// 29 past days: 29 - 28 = 1 day is done in round two, so slot 0 shows ticked and today's
		// glow is on slot 1.
		server.Record("daily0002").AttendCount = 29;
		server.Record("daily0002").AttendDate = "000101";
		Home("daily0002");
		DailyPopup daily = DailyBoard();
		daily.ShowPopup();
		Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Get Reward"));
		Assert.True(daily.m_objCheck[0].activeSelf && daily.m_objEffect[1].gameObject.activeSelf);
		Assert.False(daily.m_objCheck[1].activeSelf);
		daily.SendMessage("DailyAction");
		Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Close"));
		// The claim ticks slot 1 and leaves slot 2 open.
		Assert.True(daily.m_objCheck[1].activeSelf);
		Assert.False(daily.m_objCheck[2].activeSelf);

		// Day 56 ends the second round with all 28 days ticked.
		server.Record("daily0002").AttendCount = 55;
		server.Record("daily0002").AttendDate = "000101";
		PlayerPrefs.SetInt("checkDailyFlag", 1);
		// A fresh board is built because the first one still has the earlier claim's ticks on.
		daily = DailyBoard();
		daily.ShowPopup();
		Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Get Reward"));
		daily.SendMessage("DailyAction");
		Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Close"));
		Assert.True(daily.m_objCheck[27].activeSelf);
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void GiftBoxListsTheGiftsAndCreditsThemOneOrAllAtOnce()
	{
		FrameLoop.Reset();
		UserRecord me = server.Record("gift0001");
		// Three gifts of types 1, 3 and 2. The list shows them in stored order as Wing, Gold and
		// Ruby, as the expected text at the list check shows.
		me.Gifts.Add(new Gift { From = "friend0001", Type = 1, Count = 2, Date = "20260101120000" });
		me.Gifts.Add(new Gift { From = "friend0002", Type = 3, Count = 300, Date = "20260101130000" });
		me.Gifts.Add(new Gift { From = "friend0003", Type = 2, Count = 5, Date = "20260101140000" });
		// The friend's record is made first, so the gift sent below has a record to land in.
		UserRecord friend = server.Record("friend0001");
		LoginManager login = Home("gift0001");
		// SendGift goes through the server, which adds a gift from this user to the friend's
		// record; the test polls for that.
		login.SendGift("friend0001", 1, 1);
		Assert.True(FrameLoop.RunUntil(() => friend.Gifts.Count == 1));
		Assert.Equal("gift0001", friend.Gifts[0].From);

		GiftBox box = Hidden<GiftBox>("GiftBox");
		// The list label is attached while the box is still inactive, so activating it is what
		// makes it fetch and draw the gifts.
		box.m_uiList = Make<UILabel>("List", box.gameObject);
		box.gameObject.SetActive(true);
		Assert.True(FrameLoop.RunUntil(() => box.m_uiList.text != ""));
		Assert.Equal("friend0001: Wing x2\nfriend0002: Gold x300\nfriend0003: Ruby x5\n", box.m_uiList.text);
		int wing = TicketCheck.getTicket, gold = CashManager.GameCoin, ruby = CashManager.GameDiamond;
		// ReceiveOne(0) takes the first listed gift, 2 wings, and the list is redrawn without that
		// line.
		box.ReceiveOne(0);
		Assert.True(FrameLoop.RunUntil(() => TicketCheck.getTicket == wing + 2));
		Assert.Equal("friend0002: Gold x300\nfriend0003: Ruby x5\n", box.m_uiList.text);
		// ReceiveAll takes the rest, 300 gold and 5 rubies, and empties both the label and the
		// server's gift list.
		box.SendMessage("ReceiveAll");
		Assert.True(FrameLoop.RunUntil(() => CashManager.GameCoin == gold + 300));
		Assert.Equal("", box.m_uiList.text);
		// The server's totals match the client's: wings +2, gold +300, rubies +5, and no gifts
		// left.
		Assert.Equal((ruby + 5, wing + 2, gold + 300, ruby + 5, 0), (CashManager.GameDiamond, me.Wing, (int)me.Gold, me.Ruby, me.Gifts.Count));
	}

	[Fact]
	public void EventsFromTheConnectReplyShowInTurnAndDontShowAgainHolds()
	{
		FrameLoop.Reset();
		// Events arrive in the connect reply as id and text. The part before ';' is the message
		// and the part after it is the detail link, and an event with no link hides Detail.
		server.Settings.Events.Add(new KeyValuePair<ushort, string>(3, "Double gold weekend;https://event.example/3"));
		// An event whose text is NONE is never shown, yet 7 is the highest id, and that is the
		// value DoNotShow stores.
		server.Settings.Events.Add(new KeyValuePair<ushort, string>(7, "NONE"));
		server.Settings.Events.Add(new KeyValuePair<ushort, string>(5, "Ruby sale"));
		Home("event0001");
		MyEvent popup = Hidden<MyEvent>("EventPopup");
		popup.m_uiLabel = Make<UILabel>("Text", popup.gameObject);
		popup.m_DetailButton = Make<UIButton>("Detail", popup.gameObject);
		StartManager start = Make<StartManager>("StartManager");
		start.m_objEvent = popup.gameObject;
		// The lottery list starts hidden; it must show once the last event is dismissed.
		start.m_objLottery = Hidden<UISprite>("LotteryList").gameObject;

		Assert.True(FrameLoop.RunUntil(() => popup.m_uiLabel.text != ""));
		Assert.Equal("Double gold weekend", popup.m_uiLabel.text);
		Assert.True(popup.m_DetailButton.gameObject.activeSelf);
		popup.SendMessage("Detail");
		Assert.Contains("https://event.example/3", Application.OpenedURLs);
		// OK moves to the next event shown, 5 after 3, and skips 7.
		popup.SendMessage("OK");
		Assert.Equal("Ruby sale", popup.m_uiLabel.text);
		Assert.False(popup.m_DetailButton.gameObject.activeSelf);
		popup.SendMessage("DoNotShow");
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(7, PlayerPrefs.GetInt("MyEvent"));
		Assert.True(start.m_objLottery.activeSelf);

		// The next login's home: these events are not shown again.
		StartManager.InitFlag();
		// The old StartManager is destroyed and a frame is stepped so the destruction takes effect
		// before the next one is made.
		Object.Destroy(start.gameObject);
		FrameLoop.Step();
		Make<StartManager>("StartManager").m_objEvent = popup.gameObject;
		FrameLoop.Run(3);
		// With 7 stored, none of the three events is shown again.
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void NoticeShowsItsTextAndLinkAndTheWebViewAnswersThePagesMessages()
	{
		FrameLoop.Reset();
		// The notice uses the same "text;link" form as events. NoticeNumber is the value DoNotShow
		// stores under MyNotice.
		server.Settings.Notice = "Maintenance at 3 am;https://notice.example/4";
		server.Settings.NoticeNumber = 4;
		LoginManager login = Home("notice001");
		MyNotice notice = Hidden<MyNotice>("NoticePopup");
		notice.m_uiLabel = Make<UILabel>("Text", notice.gameObject);
		notice.m_DetailButton = Make<UIButton>("Detail", notice.gameObject);
		Make<StartManager>("StartManager").m_objNotice = notice.gameObject;
		Assert.True(FrameLoop.RunUntil(() => notice.m_uiLabel.text != ""));
		Assert.Equal("Maintenance at 3 am", notice.m_uiLabel.text);
		notice.SendMessage("Detail");
		Assert.Contains("https://notice.example/4", Application.OpenedURLs);
		notice.SendMessage("DoNotShow");
		Assert.False(notice.gameObject.activeSelf);
		Assert.Equal(4, PlayerPrefs.GetInt("MyNotice"));

		MyWebView web = Hidden<MyWebView>("NoticeWebView");
		web.Url = "https://notice.example/page";
		web.m_nMarginBottom = 50;
		// At a screen height of 1280 the asserted bottom margin is 100, twice m_nMarginBottom, so
		// the margin depends on the screen height.
		Screen.height = 1280;
		web.ShowWebView();
		WebViewObject page = WebViewObject.Last;
		Assert.True(web.gameObject.activeSelf && page.Visible);
		Assert.Equal("https://notice.example/page", page.Url);
		Assert.Equal(100, page.MarginBottom);
		// A page message that is a URL is opened outside the game.
		page.CallFromPage("https://shop.example/sale");
		Assert.Contains("https://shop.example/sale", Application.OpenedURLs);
		// "/day_close" closes the view on the next frame, destroys the WebViewObject so Last
		// becomes null, and stores OnlyDay as 1.
		page.CallFromPage("/day_close");
		FrameLoop.Step();
		Assert.False(web.gameObject.activeSelf);
		Assert.Null(WebViewObject.Last);
		Assert.Equal(1, PlayerPrefs.GetInt("OnlyDay"));

		// Unticked "only today", Escape closes it (logged in) and forgets the flag.
		web.ShowWebView();
		web.SetOnlyDay();
		Input.PressKey(KeyCode.Escape);
		FrameLoop.Step();
		Assert.False(web.gameObject.activeSelf);
		Assert.False(PlayerPrefs.HasKey("OnlyDay"));

		// A server notice's page can close the game.
		web.ShowWebView(true);
		WebViewObject.Last.CallFromPage("/close_server");
		Assert.False(LoginManager.isLogin);
		Assert.Equal(1, Application.QuitCount);
		Assert.False(web.gameObject.activeSelf);
	}

	// The options screen as the home scene holds it (hidden until opened).
	internal static OptionManager Options()
	{
		// Every field the options screen reads is wired while it is inactive. The SetActive(true)
		// at the end is what fills the labels the tests check.
		OptionManager option = Hidden<OptionManager>("Option");
		GameObject root = option.gameObject;
		option.m_uiUserID = Make<UILabel>("UserID", root);
		option.m_uiVersion = Make<UILabel>("Version", root);
		option.m_uiSFXLabel = Make<UILabel>("SFX", root);
		option.m_uiBGSoundLabel = Make<UILabel>("BG", root);
		option.m_uiPushLabel = Make<UILabel>("Push", root);
		option.m_uiKaTalkLabel = Make<UILabel>("Message", root);
		option.m_uiKaPhotoLabel = Make<UILabel>("Photo", root);
		option.m_uiMemeberLabel = Make<UILabel>("Member", root);
		// With a guest account the member label reads "Signed in with ", with nothing after it.
		option.m_strMemberLabel = "OPTION_MEMBER";
		option.m_uiUnregister = Make<UIButton>("Unregister", root);
		option.m_LogoutSprite = Make<UISprite>("Logout", root);
		option.m_strNormalLogout = "btn_logout";
		option.m_strFacebookLogin = "btn_fb_link";
		option.m_strFacebookLogout = "btn_fb_unlink";
		option.m_objLogoutLabel = Make<UILabel>("LogoutLabel", root).gameObject;
		option.m_objOption = Make<Transform>("OptionPage", root).gameObject;
		CouponPopup coupon = Make<CouponPopup>("Coupon", root);
		coupon.m_uiCode = Make<UIInput>("Code", coupon.gameObject);
		coupon.m_uiResult = Make<UILabel>("Result", coupon.gameObject);
		option.m_objCoupon = coupon.gameObject;
		option.m_objCredit = Make<Transform>("Credit", root).gameObject;
		option.m_UnregisterPop = new MyPopupInfo { TitleKey = "UNREGISTER_TITLE", TextKey = "UNREGISTER_TEXT" };
		option.m_LogoutPop = new MyPopupInfo { TitleKey = "LOGOUT_TITLE", TextKey = "LOGOUT_TEXT" };
		// SoundManager must exist before activation, because the sound toggles flip its mute
		// flags.
		Make<SoundManager>("SoundManager");
		root.SetActive(true);
		return option;
	}

	[Fact]
	public void OptionsShowTheUserAndToggleSoundPushMessagesAndPhoto_CopyTheId_MailSupport_AndTakeACoupon()
	{
		FrameLoop.Reset();
		// The coupon is valid once for each user. A second use and an unknown code each get their
		// own result message.
		server.Settings.Coupons["WELCOME10"] = new short[] { 2, 10, 112, 1 };
		LoginManager login = Home("option001");
		OptionManager option = Options();
		UserRecord me = server.Record("option001");
		// ON and OFF are NGUI colour-tagged text.
		const string ON = "[b3fbff]ON[-]", OFF = "[8e8e8e]OFF[-]";
		Assert.Equal(("option001", "1.0.0"), (option.m_uiUserID.text, option.m_uiVersion.text));
		// A fresh guest starts with both sounds on, push off and messages on.
		Assert.Equal((ON, ON, OFF, ON), (option.m_uiSFXLabel.text, option.m_uiBGSoundLabel.text, option.m_uiPushLabel.text, option.m_uiKaTalkLabel.text));
		Assert.Equal("Signed in with ", option.m_uiMemeberLabel.text);
		Assert.Equal("btn_fb_link", option.m_LogoutSprite.spriteName);
		Assert.False(option.m_objLogoutLabel.activeSelf);
		Assert.True(option.m_uiUnregister.isEnabled && option.m_objOption.activeSelf && option.m_objCoupon.activeSelf);
		Assert.False(option.m_objCredit.activeSelf);

		option.SendMessage("SFXButton");
		option.SendMessage("BGSoundButton");
		Assert.True(SoundManager.Instance.m_bEffectSoundMute && SoundManager.Instance.m_bBGSoundMute);
		Assert.Equal((OFF, OFF), (option.m_uiSFXLabel.text, option.m_uiBGSoundLabel.text));

		// Turning push on needs no confirmation. Turning it off asks first, takes effect only
		// after OK, and stores Notify as -1.
		option.SetNotification();
		Assert.Equal(ON, option.m_uiPushLabel.text);
		option.SetNotification();
		Press(Popup(login), true);
		Assert.Equal(OFF, option.m_uiPushLabel.text);
		Assert.Equal(-1, PlayerPrefs.GetInt("Notify"));

		// Blocking messages asks first and the server's ReceiveOn follows it; the unblock a few
		// lines down goes through with no dialog.
		option.SendMessage("MessageButton");
		FrameLoop.Step();
		Assert.Equal("Block messages", Popup(login).m_uiTitle.text);
		Press(Popup(login), true);
		Assert.True(FrameLoop.RunUntil(() => option.m_uiKaTalkLabel.text == OFF));
		Assert.False(me.ReceiveOn);
		option.SendMessage("MessageButton");
		Assert.True(FrameLoop.RunUntil(() => me.ReceiveOn && option.m_uiKaTalkLabel.text == ON));

		// The photo toggle goes through the server both ways and ends with ShowProfile true.
		option.SendMessage("PhotoButton");
		Assert.True(FrameLoop.RunUntil(() => option.m_uiKaPhotoLabel.text == OFF));
		option.SendMessage("PhotoButton");
		Assert.True(FrameLoop.RunUntil(() => option.m_uiKaPhotoLabel.text == ON));
		Assert.True(me.ShowProfile);

		// A frame passes first, so the earlier dialog's removal takes effect before Popup looks
		// for the one CopyID opens.
		FrameLoop.Step();
		option.CopyID();
		Assert.Equal("option001", GUIUtility.systemCopyBuffer);
		Assert.Equal("ID has been copied to clipboard.", Popup(login).m_uiText.text);
		Press(Popup(login), true);
		option.QAButton();
		string mail = Application.OpenedURLs[Application.OpenedURLs.Count - 1];
		Assert.StartsWith("mailto:support@contact.example?subject=", mail);
		// The mailto body is URL-escaped: "%20%3A%20" is " : ", so this reads "ID : option001".
		Assert.Contains("ID%20%3A%20option001", mail);
		Assert.Contains("ServerVersion%20%3A%20101", mail);

		CouponPopup coupon = option.m_objCoupon.GetComponent<CouponPopup>();
		coupon.m_uiCode.text = "WELCOME10";
		coupon.SendMessage("SendCoupon");
		Assert.True(FrameLoop.RunUntil(() => coupon.m_uiResult.text != ""));
		Assert.Equal("Ruby x10\nAdvanced wing card x1\n", coupon.m_uiResult.text);
		Assert.Equal((10, 10, 1), (CashManager.GameDiamond, me.Ruby, me.Cards[6]));
		// The same code a second time is refused as already used.
		coupon.SendMessage("SendCoupon");
		Assert.True(FrameLoop.RunUntil(() => coupon.m_uiResult.text == "You have used this coupon already."));
		coupon.m_uiCode.text = "NOPE";
		coupon.SendMessage("SendCoupon");
		Assert.True(FrameLoop.RunUntil(() => coupon.m_uiResult.text == "This coupon code is not valid."));
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void LinkingFacebookFromOptionsRegistersItAndRestarts_UnregisterWipesTheUserAndQuits()
	{
		FrameLoop.Reset();
		LoginManager login = Home("link00001");
		OptionManager option = Options();
		// With FB.TestUser set, the Facebook login succeeds as that user. On a guest, Logout links
		// the account instead, as the dialog title shows.
		FB.TestUser = new FBUser("fb-777", "Link Tester");
		option.SendMessage("Logout");
		Assert.True(FrameLoop.RunUntil(() => Popup(login) != null));
		Assert.Equal("Account linked", Popup(login).m_uiTitle.text);
		bool found = false;
		// FindUID asks the server which uid the Facebook id maps to; it must be this guest's.
		login.FindUID("fb-777", uid => found = uid == "link00001");
		Assert.True(FrameLoop.RunUntil(() => found));
		Press(Popup(login), true);
		// After OK the game restarts on Facebook auto-login with the login button hidden, and the
		// user is logged out.
		Assert.Equal((0, 1), (PlayerPrefs.GetInt("ShowLoginButton"), PlayerPrefs.GetInt("FacebookAutoLogin")));
		Assert.False(LoginManager.isLogin);
		FrameLoop.Step();
		// A destroyed Unity object compares equal to null once the frame has passed.
		Assert.True(LoginManager.Instance == null);
		Assert.Equal(0, Application.loadedLevel);

		FrameLoop.Reset();
		login = Home("quit00001");
		option = Options();
		PlayerPrefs.SetInt("titleTutor", 1);
		// Unregister asks first. After OK it quits and deletes stored keys, including ones the
		// account never used, such as titleTutor.
		option.SendMessage("Unregister");
		Assert.Equal("Delete account", Popup(login).m_uiTitle.text);
		Press(Popup(login), true);
		Assert.True(FrameLoop.RunUntil(() => Application.QuitCount == 1));
		Assert.False(PlayerPrefs.HasKey("MyUID") || PlayerPrefs.HasKey("titleTutor"));
		Assert.False(MainMenu.Instance.m_bPopup);
	}

	/// <summary>
	/// Builds a stage button under the parent, or at the root when the parent is null. The asserts
	/// show {1} in the stage format is empty for the first pilot and "_2" for the second.
	/// </summary>
	static TanMapButton Stage(string name, int index, GameObject parent, TanMapInfoPopup info, TanMapLockPopup lockPopup)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.AddComponent<UIButton>();
		TanMapButton stage = go.AddComponent<TanMapButton>();
		stage.Index = index;
		stage.InfoPopup = info;
		stage.LockPopup = lockPopup;
		stage.uiMainSprite = Make<UISprite>("Main", go);
		stage.uiCountSprite = Make<UISprite>("Count", go);
		stage.uiStageSprite = Make<UISprite>("Hero", go);
		stage.strLockStageFormat = "lock_{0}";
		stage.strStageSpriteFormat = "stage_{0}{1}";
		stage.strCountNameFormat = "count_{0}";
		return stage;
	}

	[Fact]
	public void DungeonButtonsShowPlaysLeft_StagesOpenInfoOrLockByTheirRules_AndStartingAGameTakesWings()
	{
		FrameLoop.Reset();
		server.Record("map000001").Maps[1] = 1;
		server.Record("map000001").Day = System.DateTime.Now.ToString("yyMMdd");   // the plays are today's
		// Plays used today on the first four special maps.
		new ushort[] { 1, 3, 3, 3 }.CopyTo(server.Record("map000001").ShmupMaps, 0);
		LoginManager login = Home("map000001");
		MapManager maps = MapManager.Instance;
		TanMapInfoPopup info = Hidden<TanMapInfoPopup>("TanMapInfo");
		info.m_uiTitle = Make<UILabel>("Title", info.gameObject);
		info.m_uiRemain = Make<UILabel>("Remain", info.gameObject);
		TanMapLockPopup lockPopup = Hidden<TanMapLockPopup>("TanMapLock");
		lockPopup.m_uiText = Make<UILabel>("Text", lockPopup.gameObject);
		TanMapSelectPopup select = Hidden<TanMapSelectPopup>("DungeonSelect");
		select.m_Buttons = new[] { Stage("Male", 0, select.gameObject, info, lockPopup), Stage("Female", 0, select.gameObject, info, lockPopup) };
		GameObject race = Make<Transform>("RaceModePop").gameObject;
		race.SetActive(false);
		StartButtons[] dungeons = new StartButtons[4];
		for (int i = 0; i < 4; i++)
		{
			dungeons[i] = Make<StartButtons>("Dungeon" + i);
			dungeons[i].dungeonButton = Make<UIButton>("Button", dungeons[i].gameObject);
			dungeons[i].midDungeonCount = Make<UISprite>("Male", dungeons[i].gameObject);
			dungeons[i].finDungeonCount = Make<UISprite>("Female", dungeons[i].gameObject);
			dungeons[i].dungeonLabel = Make<UILabel>("Label", dungeons[i].gameObject);
			dungeons[i].countSpriteFormat = "left_{0}_{1}";
			dungeons[i].RaceModePop = race;
			dungeons[i].DungeonModePop = select;
		}
		Make<StartManager>("StartManager").m_DungeonButtons = dungeons;
		FrameLoop.Step();

		// Dungeon 0 shows the male count sprite with 2 left and hides the female one. Dungeons 1
		// and 2 are disabled, and dungeon 3 has no map and reads "Coming soon".
		Assert.Equal(("left_m_2", true, false), (dungeons[0].midDungeonCount.spriteName, dungeons[0].midDungeonCount.gameObject.activeSelf, dungeons[0].finDungeonCount.gameObject.activeSelf));
		Assert.Equal(("Enter the dungeon", true), (dungeons[0].dungeonLabel.text, dungeons[0].dungeonButton.enabled));
		Assert.Equal(("Enter the dungeon", false), (dungeons[1].dungeonLabel.text, dungeons[1].dungeonButton.enabled));
		Assert.Equal(("left_f_3", false), (dungeons[2].finDungeonCount.spriteName, dungeons[2].dungeonButton.enabled));
		Assert.Equal(("Coming soon", false), (dungeons[3].dungeonLabel.text, dungeons[3].dungeonButton.enabled));

		// RaceMode opens the race popup and marks MainMenu busy; Escape closes both on the next
		// frame.
		dungeons[0].SendMessage("RaceMode");
		Assert.True(race.activeSelf && MainMenu.Instance.m_bPopup);
		Input.PressKey(KeyCode.Escape);
		FrameLoop.Step();
		Assert.False(race.activeSelf || MainMenu.Instance.m_bPopup);

		dungeons[0].SendMessage("DungeonMode");
		FrameLoop.Step();
		TanMapButton male = select.m_Buttons[0], female = select.m_Buttons[1];
		// DungeonMode renumbers the second button to Index 1. The male stage shows 2 plays left,
		// while the female stage is grey on both its sprite and its UIButton, with a count of 0.
		Assert.Equal((1, "stage_1", "count_2"), (female.Index, male.uiMainSprite.spriteName, male.uiCountSprite.spriteName));
		Assert.Equal(("stage_1_2", Color.gray, "count_0"), (female.uiMainSprite.spriteName, female.uiMainSprite.color, female.uiCountSprite.spriteName));
		Assert.Equal(Color.gray, female.GetComponent<UIButton>().defaultColor);
		male.SendMessage("ShowPopup");
		Assert.True(info.isEnabled);
		Assert.Equal(("Sky Fortress (pilot A)", "2"), (info.m_uiTitle.text, info.m_uiRemain.text));

		// Stages of a closed map, of a map not there yet, and any stage before the limit map opens.
		TanMapButton closed = Stage("Closed", 4, null, info, lockPopup), missing = Stage("Missing", 6, null, info, lockPopup);
		FrameLoop.Step();
		// Index 4 shows the lock sprite. Index 6 is past the six special maps, so its count sprite
		// is hidden.
		Assert.Equal(("lock_1", false), (closed.uiMainSprite.spriteName, missing.uiCountSprite.gameObject.activeSelf));
		closed.SendMessage("ShowPopup");
		Assert.Equal("Open this map in the story first.", lockPopup.m_uiText.text);
		missing.SendMessage("ShowPopup");
		Assert.Equal("This special map is coming soon.", lockPopup.m_uiText.text);
		// Raising the limit map to 2 locks even the open female stage.
		maps.m_nLimitTanMap = 2;
		female.SendMessage("ShowPopup");
		Assert.Equal("Clear more maps to open the special maps.", lockPopup.m_uiText.text);
		// With no limit map the stages of a map not there yet show open, with no plays left.
		maps.m_nLimitTanMap = -1;
		select.ShowWithInit(3, null);
		Assert.Equal(("stage_4", Color.gray), (male.uiMainSprite.spriteName, male.uiMainSprite.color));
		// Set back so the stage info's StartGame below is allowed.
		maps.m_nLimitTanMap = 1;

		int wing = TicketCheck.getTicket;
		// StartGame spends a wing and loads the game scene. GameStart spends one more, and the
		// server's Wing ends at wing - 2.
		info.StartGame();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_game"));
		Assert.Equal(wing - 1, TicketCheck.getTicket);
		login.GameStart();
		Assert.True(FrameLoop.RunUntil(() => TicketCheck.getTicket == wing - 2));
		Assert.Equal(wing - 2, server.Record("map000001").Wing);
		Assert.Empty(FrameLoop.Exceptions);
	}
}
