using GameServerStandIn;
using UnityEngine;
using Xunit;

// The title scene the start program builds (example/LoginScene.cs), pointed at the server stand-in
// on loopback, and a guest logged in from its button.
static class TestScene
{
	// The scene as a new run of the app has it: the game's static login flags as a process starts.
	public static LoginScene Title(int port)
	{
		LoginManager.isLogin = LoginManager.isSingle = LoginManager.isAccount = LoginManager.isDaily = LoginManager.isFirst = false;
		return LoginScene.Build("127.0.0.1", port);
	}

	public static LoginManager MakeLoginManager(int port = 0)
	{
		return Title(port).Login;
	}

	// The guest uid taps the guest button (the scene set up first by the test, if it asks) until the home scene is loaded.
	public static LoginManager GuestLogin(GameServer server, string uid, System.Action<LoginManager> setUp = null)
	{
		PlayerPrefs.SetString("MyUID", uid);
		LoginScene scene = Title(server.Port);
		setUp?.Invoke(scene.Login);
		FrameLoop.Step();
		UICamera.Click(scene.Guest);
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_home"));
		Assert.Empty(FrameLoop.Exceptions);
		return scene.Login;
	}

	// A new object named name (under parent, if given) with a T on it.
	public static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}
}
