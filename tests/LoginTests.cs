/*
 * Drives the title scene the way a player does, by clicking its buttons and sending form messages,
 * then advances the frame loop until the home scene or a popup appears. It checks the result in
 * LoginManager, in the CashManager and TicketCheck totals, and in the GameServer's per-uid
 * records. xUnit builds a new instance for each test, so each test gets its own server from the
 * constructor, and Dispose stops it. NewRun starts a fresh engine and title scene. The scene field
 * is shared by the helpers, so WaitPopup always reads the scene most recently assigned.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// The login jobs, run on the title scene the start program builds (example/LoginScene.cs), each
// from the button a player taps, against the game server stand-in.
public class LoginTests : IDisposable
{
	/// <summary>
	/// The title scene gets this server's Port when it is built, and tests seed its records by uid
	/// before the client asks for them.
	/// </summary>
	readonly GameServer server;
	/// <summary>
	/// Set by NewRun, and again by tests that rebuild the title after Application.LoadLevel(0).
	/// WaitPopup reads it, so it must be the scene that is loaded now.
	/// </summary>
	LoginScene scene;

	public LoginTests()
	{
		server = GameServer.Start(0);
	}

	public void Dispose()
	{
		server.Stop();
	}

	// A new run of the app on a new phone: a fresh engine and title scene.
	LoginScene NewRun(FBUser fbUser = null)
	{
		// The reset comes first, then FB.TestUser is set before TestScene.Title runs, so the scene
		// built for this run sees this run's user. Called with no argument, the user is null, as
		// in the guest and account runs.
		FrameLoop.Reset();
		FB.TestUser = fbUser;
		scene = TestScene.Title(server.Port);
		// One frame is stepped before the scene is returned, so callers click on a scene that has
		// already run a frame.
		FrameLoop.Step();
		return scene;
	}

	bool Home()
	{
		// Returns false when RunUntil stops without Scene_home loaded. Callers assert on the
		// result.
		return FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_home");
	}

	MyPopupDialog WaitPopup()
	{
		// Fails the test if no popup appears. When several are open, the first one listed is
		// returned.
		Assert.True(FrameLoop.RunUntil(() => scene.Popups().Count > 0));
		return scene.Popups()[0];
	}

	static void ClickOK(MyPopupDialog pop)
	{
		UICamera.Click(pop.m_objOK);
		// The extra frame lets the OK handler's effects show before the caller's next assertion.
		FrameLoop.Step();
	}

	[Fact]
	public void GuestLoginReachesHomeWithTheServersCurrencies()
	{
		NewRun();
		// The uid is read before the click so its server record can be seeded first. Ruby 120,
		// Gold 3400 and Wing 7 are expected back as GameDiamond, GameCoin and
		// TicketCheck.getTicket once home is reached.
		string uid = scene.Login.GetMyUID();
		server.Record(uid).Ruby = 120;
		server.Record(uid).Gold = 3400;
		server.Record(uid).Wing = 7;
		UICamera.Click(scene.Guest);
		Assert.True(Home());
		Assert.Empty(FrameLoop.Exceptions);
		Assert.Equal(uid, LoginManager.Instance.m_strMyId);
		Assert.Equal(120, CashManager.GameDiamond);
		Assert.Equal(3400, CashManager.GameCoin);
		Assert.Equal(7, TicketCheck.getTicket);
	}

	[Fact]
	public void SnsLoginDeletesTheGuestSaveOnOkAndConnectsWithTheFriendsWhoPlay()
	{
		// The friend played first, on their own phone.
		FBUser friend = new FBUser("200000000000002", "Friend");
		// The friend's own run logs in through the SNS button, and the id the login gives it
		// becomes friendUid.
		NewRun(friend);
		UICamera.Click(scene.Sns);
		Assert.True(Home());
		string friendUid = LoginManager.Instance.m_strMyId;

		// A second run, with a player whose Friends list holds the friend, so the SNS login has
		// one friend who plays.
		NewRun(new FBUser("200000000000001", "Player") { Friends = { friend } });
		scene.Login.SetLocalUserInfo();   // offline play left a guest save
		// The last login's friend list still holds a friend (a Korean account ID) who no longer plays.
		server.Record(scene.Login.GetMyUID()).Friends.Add("친구");
		// The friend file is named from the SNS user id plus F.selrarex and holds the stale id,
		// Base64 of its UTF-8 bytes. At the end only friendUid may be left in the server's list.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "200000000000001F.selrarex"), Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("친구")));
		// CheckGuest must see the save that SetLocalUserInfo left. Without it the OFFLINE_DELETE
		// popup would not be expected.
		Assert.True(scene.Login.CheckGuest());
		UICamera.Click(scene.Sns);
		MyPopupDialog pop = WaitPopup();
		Assert.Equal("OFFLINE_DELETE", scene.CodeOf(pop));
		ClickOK(pop);
		// OK on that popup has removed LocalDB.db before home is reached.
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "LocalDB.db")));
		Assert.True(Home());
		Assert.Empty(FrameLoop.Exceptions);
		Assert.Equal(scene.Login.GetMyUID(), LoginManager.Instance.m_strMyId);
		// The server's friend list is exactly the one friend who played, with the stale entry
		// added above gone.
		Assert.Equal(new[] { friendUid }, server.Record(LoginManager.Instance.m_strMyId).Friends);
	}

	[Fact]
	public void ASecondSnsUserOnThePhoneGetsANewUidAndAFailedProfileCallStopsTheLoginWithTheError()
	{
		NewRun(new FBUser("200000000000003", "First"));
		UICamera.Click(scene.Sns);
		Assert.True(Home());
		string deviceUid = scene.Login.GetMyUID();

		// The phone's UID is linked to the first user already: the server hands out a new one.
		Application.LoadLevel(0);
		FrameLoop.Step();
		FB.TestUser = new FBUser("200000000000004", "Second");
		scene = TestScene.Title(server.Port);
		FrameLoop.Step();
		UICamera.Click(scene.Sns);
		Assert.True(Home());
		Assert.NotEqual(deviceUid, LoginManager.Instance.m_strMyId);

		// The session ends before the profile call.
		Application.LoadLevel(0);
		FrameLoop.Step();
		// FB.TestUser is still the second user here. Only the session is cut, right after the
		// click.
		scene = TestScene.Title(server.Port);
		FrameLoop.Step();
		UICamera.Click(scene.Sns);
		FB.Logout();
		// The error object must turn active, and 100 frames later level 0, the title, is still the
		// loaded level.
		Assert.True(FrameLoop.RunUntil(() => scene.Login.m_objError.activeSelf));
		FrameLoop.Run(100);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void AccountFormStaysForAnEmptyIdOrAWrongPasswordAndGoesHomeWithTheRightOne()
	{
		NewRun();
		UICamera.Click(scene.Account);
		// Only a password is filled in. The empty id is answered with CN_REGISTER_2, and the form
		// stays open after OK.
		scene.Form.m_uiPassword.text = "secret";
		scene.Form.SendMessage("Register");
		MyPopupDialog pop = WaitPopup();
		Assert.Equal("CN_REGISTER_2", scene.CodeOf(pop));
		ClickOK(pop);
		Assert.True(scene.Form.gameObject.activeSelf);
		scene.Form.m_uiID.text = "alice";
		scene.Form.SendMessage("Register");
		Assert.True(Home());
		Assert.Equal("alice", LoginManager.Instance.m_strMyId);

		// A new run against the same server, which still holds the account registered above.
		NewRun();
		UICamera.Click(scene.Account);
		scene.Form.m_uiID.text = "alice";
		scene.Form.m_uiPassword.text = "wrong";
		scene.Form.SendMessage("Login");
		pop = WaitPopup();
		// A wrong password gives CN_LOGIN_2 and keeps the form open. The right one then reaches
		// home as alice.
		Assert.Equal("CN_LOGIN_2", scene.CodeOf(pop));
		ClickOK(pop);
		Assert.True(scene.Form.gameObject.activeSelf);
		scene.Form.m_uiPassword.text = "secret";
		scene.Form.SendMessage("Login");
		Assert.True(Home());
		Assert.Equal("alice", LoginManager.Instance.m_strMyId);
	}

	/// <summary>
	/// Each refusal set on the server maps to a popup code. ER_12 maps to the empty code, and its
	/// popup text must hold "12" instead.
	/// </summary>
	[Theory]
	[InlineData("ER_1", "DB_ERROR")]
	[InlineData("ER_5", "VERSION_ERROR")]
	[InlineData("ER_7", "BLACK_USER")]
	[InlineData("ER_8", "ID_ERROR")]
	[InlineData("ER_12", "")]
	public void ARefusedConnectShowsItsPopupAndHomeIsNotLoaded(string refusal, string code)
	{
		NewRun();
		server.Settings.ConnectRefusal = refusal;
		UICamera.Click(scene.Guest);
		MyPopupDialog pop = WaitPopup();
		Assert.Equal(code, scene.CodeOf(pop));
		if (code == "")
			Assert.Contains("12", pop.m_uiText.text);
		// The refusal leaves LoginManager.isLogin false. After 200 more frames no level has been
		// loaded, so the loaded level name is still empty.
		Assert.False(LoginManager.isLogin);
		FrameLoop.Run(200);
		Assert.Equal("", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true, null, "ROOT_USER")]
	[InlineData(false, "Cheater", "HACK_USER")]
	public void ARootedOrHackedDeviceIsShownItsPopupAndTheGameQuitsOnOk(bool rooted, string hackTool, string code)
	{
		NewRun();
		// Set after NewRun and before the click, so the login check reads them. Rooted with no
		// tool name expects ROOT_USER, and a tool name alone expects HACK_USER.
		NativePlugins.Rooted = rooted;
		NativePlugins.HackToolName = hackTool;
		UICamera.Click(scene.Guest);
		MyPopupDialog pop = WaitPopup();
		Assert.Equal(code, scene.CodeOf(pop));
		ClickOK(pop);
		// OK quits exactly once and loads no level.
		Assert.Equal(1, Application.QuitCount);
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void LogoutClearsTheLoginAndReturnsToTheTitle()
	{
		NewRun();
		UICamera.Click(scene.Account);
		(scene.Form.m_uiID.text, scene.Form.m_uiPassword.text) = ("carol", "secret");
		scene.Form.SendMessage("Register");
		Assert.True(Home());
		// The friend file is named from FacebookManager's _userId. It is created here so the test
		// can check that logout deletes it.
		string friendFile = Path.Combine(Application.persistentDataPath, FacebookManager.Instance._userId + "F.selrarex");
		File.WriteAllText(friendFile, "");
		OptionManager option = HomeTests.Options();
		option.SendMessage("Logout");
		MyPopupDialog pop = WaitPopup();
		Assert.Equal(("Log out", "Log out of your account?"), (pop.m_uiTitle.text, pop.m_uiText.text));
		ClickOK(pop);
		Assert.False(LoginManager.isLogin);
		// Logout clears isLogin, removes the MyAgree preference and the friend file, and loads
		// level 0.
		Assert.False(PlayerPrefs.HasKey("MyAgree"));
		Assert.False(File.Exists(friendFile));
		Assert.Equal(0, Application.loadedLevel);

		// The reloaded title: the account logs in again.
		scene = TestScene.Title(server.Port);
		FrameLoop.Step();
		UICamera.Click(scene.Account);
		(scene.Form.m_uiID.text, scene.Form.m_uiPassword.text) = ("carol", "secret");
		scene.Form.SendMessage("Login");
		Assert.True(Home());
		Assert.Equal("carol", LoginManager.Instance.m_strMyId);
		Assert.Same(scene.Login, LoginManager.Instance);
		// The login info label shows the localized text of entry 4 of m_strLoginMessage.
		Assert.Equal(Localization.instance.Get(scene.Login.m_strLoginMessage[4]), scene.Login.m_uiLoginInfo.text);
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void ResumingAfterThreeHoursRevokesTheSessionAndAReconnectOnANewDaySetsTheDailyFlags()
	{
		NewRun();
		UICamera.Click(scene.Guest);
		Assert.True(Home());
		LoginManager login = LoginManager.Instance;

		// A stored Day older than today makes the reconnect a new day. isDaily and the
		// checkDailyFlag preference must both be set afterwards.
		server.Record(login.m_strMyId).Day = "000101";
		bool reconnected = false;
		login.ReconnectREQ(null, () => reconnected = true);
		Assert.True(FrameLoop.RunUntil(() => reconnected));
		Assert.True(LoginManager.isDaily);
		Assert.Equal(1, PlayerPrefs.GetInt("checkDailyFlag"));

		// A pause and resume with no time in between gives no popup within 5 frames.
		FrameLoop.Pause(true);
		FrameLoop.Pause(false);
		FrameLoop.Run(5);
		Assert.Empty(scene.Popups());
		FrameLoop.Pause(true);
		// _pauseTime is private and holds ticks. Setting it 3.5 hours back makes the resume look
		// three and a half hours later, so SESSION_REVOKE pops up.
		FieldInfo pauseTime = typeof(LoginManager).GetField("_pauseTime", BindingFlags.NonPublic | BindingFlags.Instance);
		pauseTime.SetValue(login, DateTime.Now.AddHours(-3.5).Ticks);
		FrameLoop.Pause(false);
		Assert.Equal("SESSION_REVOKE", scene.CodeOf(WaitPopup()));
	}

	[Fact]
	public void AnUnknownReplyStillHidesTheLoadingAndReleasesTheWaitOnIsGetData()
	{
		FrameLoop.Reset();
		// A raw listener is used in place of GameServer so the reply can be one that no handler
		// knows.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(() =>
		{
			// Answers the first request with reply 9999, which no handler knows, and an empty body.
			using TcpClient client = listener.AcceptTcpClient();
			NetworkStream stream = client.GetStream();
			// Reads the client's whole request: a 6-byte header, 2 more bytes and the USER_ID_SIZE
			// id field.
			stream.ReadExactly(new byte[6 + 2 + LoginManager.USER_ID_SIZE]);
			// Four zero bytes give a body length of 0, and 0x0F, 0x27 is 9999 in little-endian.
			// This is the header layout that ProtocolTests.Packet writes.
			stream.Write(new byte[] { 0, 0, 0, 0, 0x0F, 0x27 });
			// Holds the connection open for a second before the client socket is disposed.
			Thread.Sleep(1000);
		}) { IsBackground = true }.Start();
		LoginManager login = TestScene.MakeLoginManager(((IPEndPoint)listener.LocalEndpoint).Port);
		login.m_strMyId = "tester";
		login.ReconnectREQ(null);
		// ReconnectREQ shows the loading object at once, before any frame runs.
		Assert.True(login.m_objLoading.activeSelf);
		Assert.True(FrameLoop.RunUntil(() => !login.m_objLoading.activeSelf));
		// isGetData is private and is read by reflection. It must be true once the unknown reply
		// has hidden the loading object.
		FieldInfo isGetData = typeof(LoginManager).GetField("isGetData", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.True((bool)isGetData.GetValue(login));
		listener.Stop();
	}
}
