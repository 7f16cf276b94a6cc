using GameServerStandIn;
using UnityEngine;
using Xunit;

// What the tests set up the way the title scene does: LoginManager with what the scene gives it,
// pointed at the server stand-in on loopback, and a guest logged in through it.
static class TestScene
{
	public static LoginManager MakeLoginManager(int port = 0)
	{
		GameObject go = new GameObject("LoginManager");
		LoginManager login = go.AddComponent<LoginManager>();
		login.m_strServerHost = "127.0.0.1";
		login.m_nServerPort = port;
		login.m_objCenter = new GameObject("Center");
		login.m_objLoading = new GameObject("Loading");
		login.nativePlugins = go.AddComponent<VoxelBusters.NativePlugins.NativePlugins>();
		login.googleAnalytics = go.AddComponent<GoogleAnalytics>();
		return login;
	}

	// The guest uid logs in through LoginManager's own login until the home scene is loaded.
	public static LoginManager GuestLogin(GameServer server, string uid)
	{
		PlayerPrefs.SetString("MyUID", uid);
		LoginManager login = MakeLoginManager(server.Port);
		new GameObject("FacebookManager").AddComponent<FacebookManager>();
		login.GuestLogin();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_home"));
		Assert.Empty(FrameLoop.Exceptions);
		return login;
	}
}
