using System.Collections.Generic;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The home screen's jobs after a guest login against the server stand-in on loopback.
public class HomeTests
{
	static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// Logs the user in as a guest, waits for the home scene and builds its menu and popup parent.
	static LoginManager Home(GameServer server, string id)
	{
		StartManager.InitFlag();
		PlayerPrefs.SetString("MyUID", id);
		LoginManager login = Make<LoginManager>("LoginManager");
		login.m_strServerHost = "127.0.0.1";
		login.m_nServerPort = server.Port;
		login.nativePlugins = login.gameObject.AddComponent<VoxelBusters.NativePlugins.NativePlugins>();
		login.googleAnalytics = login.gameObject.AddComponent<GoogleAnalytics>();
		Make<FacebookManager>("FacebookManager");
		Make<GiftManager>("GiftManager");
		Make<MissionManager>("MissionManager");
		Make<MapManager>("MapManager");
		Make<ItemManager>("ItemManager");
		login.GuestLogin();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_home"));
		login.m_objCenter = new GameObject("Center");
		Make<MainMenu>("MainMenu").m_strGameScene = "Scene_game";
		return login;
	}

	static MyPopupDialog Popup(LoginManager login) { return login.m_objCenter.GetComponentInChildren<MyPopupDialog>(); }

	static void Press(MyPopupDialog popup, bool ok) { (ok ? popup.m_objOK : popup.m_objCancel).SendMessage("OnClick"); }

	// A scene object that starts inactive (its scripts get no OnEnable until it is shown).
	static T Hidden<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void DailyRewardIsClaimedOnceADayFromTheStartUpBoard()
	{
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			LoginManager login = Home(server, "daily0001");
			server.Record("daily0001").Day = "000101";   // the session began on an earlier day
			login.ReconnectREQ(null);
			Assert.True(FrameLoop.RunUntil(() => PlayerPrefs.HasKey("checkDailyFlag")));

			DailyPopup daily = Hidden<DailyPopup>("DailyPopup");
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
			Make<StartManager>("StartManager").m_objDaily = daily.gameObject;
			int wing = TicketCheck.getTicket;

			Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Get Reward"));
			Assert.True(daily.m_objEffect[0].gameObject.activeSelf);
			daily.SendMessage("DailyAction");
			Assert.True(FrameLoop.RunUntil(() => daily.ButtonLabel.text == "Close"));
			Assert.Equal(wing + 1, TicketCheck.getTicket);
			Assert.True(daily.m_objCheck[0].activeSelf);
			Assert.False(daily.m_objEffect[1].gameObject.activeSelf);
			Assert.False(PlayerPrefs.HasKey("checkDailyFlag"));
			daily.SendMessage("DailyAction");
			Assert.False(daily.gameObject.activeSelf);

			// Opened again the same day from the menu: the day shows as taken and only Close is offered.
			daily.ShowPopup();
			FrameLoop.Run(5);
			Assert.Equal("Close", daily.ButtonLabel.text);
			Assert.True(daily.m_objCheck[0].activeSelf);
			daily.SendMessage("DailyAction");
			Assert.False(daily.gameObject.activeSelf);
			Assert.Equal(1, server.Record("daily0001").AttendCount);
			Assert.Empty(FrameLoop.Exceptions);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void GiftBoxListsTheGiftsAndCreditsThemOneOrAllAtOnce()
	{
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			UserRecord me = server.Record("gift0001");
			me.Gifts.Add(new Gift { From = "friend0001", Type = 1, Count = 2, Date = "20260101120000" });
			me.Gifts.Add(new Gift { From = "friend0002", Type = 3, Count = 300, Date = "20260101130000" });
			me.Gifts.Add(new Gift { From = "friend0003", Type = 2, Count = 5, Date = "20260101140000" });
			UserRecord friend = server.Record("friend0001");
			LoginManager login = Home(server, "gift0001");
			login.SendGift("friend0001", 1, 1);
			Assert.True(FrameLoop.RunUntil(() => friend.Gifts.Count == 1));
			Assert.Equal("gift0001", friend.Gifts[0].From);

			GiftBox box = Hidden<GiftBox>("GiftBox");
			box.m_uiList = Make<UILabel>("List", box.gameObject);
			box.gameObject.SetActive(true);
			Assert.True(FrameLoop.RunUntil(() => box.m_uiList.text != ""));
			Assert.Equal("friend0001: Wing x2\nfriend0002: Gold x300\nfriend0003: Ruby x5\n", box.m_uiList.text);
			int wing = TicketCheck.getTicket, gold = CashManager.GameCoin, ruby = CashManager.GameDiamond;
			box.ReceiveOne(0);
			Assert.True(FrameLoop.RunUntil(() => TicketCheck.getTicket == wing + 2));
			Assert.Equal("friend0002: Gold x300\nfriend0003: Ruby x5\n", box.m_uiList.text);
			box.SendMessage("ReceiveAll");
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameCoin == gold + 300));
			Assert.Equal(ruby + 5, CashManager.GameDiamond);
			Assert.Equal("", box.m_uiList.text);
			Assert.Empty(me.Gifts);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void EventsFromTheConnectReplyShowInTurnAndDontShowAgainHolds()
	{
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			server.Settings.Events.Add(new KeyValuePair<ushort, string>(3, "Double gold weekend;https://event.example/3"));
			server.Settings.Events.Add(new KeyValuePair<ushort, string>(7, "NONE"));
			server.Settings.Events.Add(new KeyValuePair<ushort, string>(5, "Ruby sale"));
			Home(server, "event0001");
			MyEvent popup = Hidden<MyEvent>("EventPopup");
			popup.m_uiLabel = Make<UILabel>("Text", popup.gameObject);
			popup.m_DetailButton = Make<UIButton>("Detail", popup.gameObject);
			StartManager start = Make<StartManager>("StartManager");
			start.m_objEvent = popup.gameObject;

			Assert.True(FrameLoop.RunUntil(() => popup.m_uiLabel.text != ""));
			Assert.Equal("Double gold weekend", popup.m_uiLabel.text);
			Assert.True(popup.m_DetailButton.gameObject.activeSelf);
			popup.SendMessage("Detail");
			Assert.Contains("https://event.example/3", Application.OpenedURLs);
			popup.SendMessage("OK");
			Assert.Equal("Ruby sale", popup.m_uiLabel.text);
			Assert.False(popup.m_DetailButton.gameObject.activeSelf);
			popup.SendMessage("DoNotShow");
			Assert.False(popup.gameObject.activeSelf);
			Assert.Equal(7, PlayerPrefs.GetInt("MyEvent"));
			Assert.Equal(new[] { "Event" }, start.m_ClosedPopups);

			// The next login's home: these events are not shown again.
			StartManager.InitFlag();
			Object.Destroy(start.gameObject);
			FrameLoop.Step();
			Make<StartManager>("StartManager").m_objEvent = popup.gameObject;
			FrameLoop.Run(3);
			Assert.False(popup.gameObject.activeSelf);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void NoticeShowsItsTextAndLinkAndTheWebViewAnswersThePagesMessages()
	{
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			server.Settings.Notice = "Maintenance at 3 am;https://notice.example/4";
			server.Settings.NoticeNumber = 4;
			LoginManager login = Home(server, "notice001");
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
			Screen.height = 1280;
			web.ShowWebView();
			WebViewObject page = WebViewObject.Last;
			Assert.True(web.gameObject.activeSelf && page.Visible);
			Assert.Equal("https://notice.example/page", page.Url);
			Assert.Equal(100, page.MarginBottom);
			page.CallFromPage("https://shop.example/sale");
			Assert.Contains("https://shop.example/sale", Application.OpenedURLs);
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
		finally
		{
			server.Stop();
		}
	}
}
