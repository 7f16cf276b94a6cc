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

	static T Hidden<T>(string name) where T : Component
	{
		T c = Make<T>(name);
		c.gameObject.SetActive(false);
		return c;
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
}
