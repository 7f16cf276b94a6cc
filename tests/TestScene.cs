using GameServerStandIn;
using UnityEngine;
using Xunit;

// The title scene the start program builds (example/LoginScene.cs), pointed at the server stand-in
// on loopback, and a guest logged in from its button.
static class TestScene
{
	public static LoginManager MakeLoginManager(int port = 0)
	{
		return LoginScene.Build("127.0.0.1", port).Login;
	}

	// The guest uid taps the guest button (the store lists the packs) until the home scene is loaded.
	public static LoginManager GuestLogin(GameServer server, string uid, params InAppInfo[] packs)
	{
		PlayerPrefs.SetString("MyUID", uid);
		LoginScene scene = LoginScene.Build("127.0.0.1", server.Port);
		scene.Login.m_InAppList.AddRange(packs);
		FrameLoop.Step();
		UICamera.Click(scene.Guest);
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_home"));
		Assert.Empty(FrameLoop.Exceptions);
		return scene.Login;
	}
}
