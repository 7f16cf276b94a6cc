using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class LoginManagerTests
{
	[Fact]
	public void GuestLoginBringsTheServersCurrencyAndSetRGKeepsTheNewValues()
	{
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			server.Record("guest0001").Ruby = 55;
			server.Record("guest0001").Gold = 777;
			LoginManager login = TestScene.GuestLogin(server, "guest0001");
			Assert.Equal(55, CashManager.GameDiamond);
			Assert.Equal(777, CashManager.GameCoin);

			bool isSet = false;
			login.SetRG(login.setRubyCount(37), login.setGoldCount(1234), () => isSet = true);
			Assert.True(FrameLoop.RunUntil(() => isSet));
			CashManager.GameDiamond = 0;
			CashManager.GameCoin = 0;
			login.getRGW();
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameDiamond == 37));
			Assert.Equal(1234, CashManager.GameCoin);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void AnOldVersionGetsTheVersionPopupAndLoginStops()
	{
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			server.Settings.MinVersion = 101;
			LoginManager login = TestScene.MakeLoginManager(server.Port);
			new GameObject("FacebookManager").AddComponent<FacebookManager>();
			login.GuestLogin();
			Assert.True(FrameLoop.RunUntil(() => login.m_objCenter.GetComponentInChildren<MyPopupDialog>() != null));
			MyPopupDialog popup = login.m_objCenter.GetComponentInChildren<MyPopupDialog>();
			Assert.Equal(Localization.instance.Get("VERSION_ERROR_TITLE"), popup.m_uiTitle.text);
			Assert.False(LoginManager.isLogin);
			FrameLoop.Run(100);
			Assert.Equal("", Application.loadedLevelName);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void AnUnknownReplyStillHidesTheLoadingAndReleasesTheWaitOnIsGetData()
	{
		FrameLoop.Reset();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(() =>
		{
			// Answers the first request with reply 9999, which no handler knows, and an empty body.
			using TcpClient client = listener.AcceptTcpClient();
			NetworkStream stream = client.GetStream();
			stream.ReadExactly(new byte[6 + 2 + LoginManager.USER_ID_SIZE]);
			stream.Write(new byte[] { 0, 0, 0, 0, 0x0F, 0x27 });
			Thread.Sleep(1000);
		}) { IsBackground = true }.Start();
		LoginManager login = TestScene.MakeLoginManager(((IPEndPoint)listener.LocalEndpoint).Port);
		login.m_strMyId = "tester";
		login.ReconnectREQ(null);
		Assert.True(login.m_objLoading.activeSelf);
		Assert.True(FrameLoop.RunUntil(() => !login.m_objLoading.activeSelf));
		FieldInfo isGetData = typeof(LoginManager).GetField("isGetData", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.True((bool)isGetData.GetValue(login));
		listener.Stop();
	}
}
