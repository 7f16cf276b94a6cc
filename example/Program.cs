// The start program: does the engine's part for the title scene. It starts the game server
// stand-in on a free loopback port (or uses one already running: --port N), builds the scene,
// clicks the chosen login button, and runs the frame loop, printing the login label and each popup
// (which it answers with OK, as a player would) until the home scene loads or the game stops.
// The game's own log goes to stderr. Options: --port N, --refuse ER_n (the server refuses every
// connect with it), --rooted, --hack TOOL (the device is rooted / runs a hack tool).
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class Program
{
	const string USAGE = "usage: dotnet run --project example [--port N] [--refuse ER_n] [--rooted] [--hack TOOL] [guest | sns | account ID PASSWORD | register ID PASSWORD]";

	public static int Main(string[] args)
	{
		TextWriter output = Console.Out;
		Console.SetOut(Console.Error);
		List<string> a = new List<string>(args);
		int port = 0;
		string refusal = null;
		while (a.Count > 0 && a[0].StartsWith("--"))
		{
			string option = a[0];
			a.RemoveAt(0);
			if (option == "--rooted") NativePlugins.Rooted = true;
			else if (a.Count == 0) { output.WriteLine(USAGE); return 2; }
			else if (option == "--port") port = int.Parse(a[0]);
			else if (option == "--refuse") refusal = a[0];
			else if (option == "--hack") NativePlugins.HackToolName = a[0];
			if (option != "--rooted") a.RemoveAt(0);
		}
		string button = a.Count > 0 ? a[0] : "guest";
		if (!(a.Count <= 1 && (button == "guest" || button == "sns")) && !(a.Count == 3 && (button == "account" || button == "register")))
		{
			output.WriteLine(USAGE);
			return 2;
		}

		GameServer server = port == 0 ? GameServer.Start(0) : null;
		if (server != null)
		{
			port = server.Port;
			server.Settings.ConnectRefusal = refusal;
		}
		output.WriteLine("[start] data folder " + Application.persistentDataPath + ", server 127.0.0.1:" + port);
		// A fixed test user for the SNS login, with one friend.
		FB.TestUser = new FBUser("100000000000001", "Test Player") { Friends = { new FBUser("100000000000002", "Test Friend") } };
		LoginScene scene = LoginScene.Build("127.0.0.1", port);
		// Push registration (the device token's POST) goes to its stand-in on loopback.
		using WebServer push = WebServer.Start(0, "/Register", "OK");
		scene.Login.m_strNotifyURL = scene.Login.m_strNotifyIndoURL = push.Url;
		FrameLoop.Step();
		if (button == "guest") UICamera.Click(scene.Guest);
		else if (button == "sns") UICamera.Click(scene.Sns);
		else
		{
			UICamera.Click(scene.Account);
			scene.Form.m_uiID.text = a[1];
			scene.Form.m_uiPassword.text = a[2];
			scene.Form.SendMessage(button == "account" ? "Login" : "Register");
		}

		string label = "";
		HashSet<MyPopupDialog> seen = new HashSet<MyPopupDialog>();
		FrameLoop.RunUntil(() => {
			if (scene.Login.m_uiLoginInfo != null && scene.Login.m_uiLoginInfo.text != label)
				output.WriteLine("[label] " + (label = scene.Login.m_uiLoginInfo.text));
			foreach (MyPopupDialog pop in scene.Popups())
			{
				if (!seen.Add(pop)) continue;
				// (NGUI draws nothing for the NUL padding of a server's error number.)
				output.WriteLine("[popup " + scene.CodeOf(pop) + "] " + pop.m_uiTitle.text + ": " + pop.m_uiText.text.Replace("\0", "") + " -> OK");
				UICamera.Click(pop.m_objOK);
			}
			return Application.loadedLevelName == "Scene_home" || Application.QuitCount > 0;
		}, 6000);

		bool home = Application.loadedLevelName == "Scene_home";
		if (home)
			output.WriteLine("[start] level " + Application.loadedLevelName + ": user " + LoginManager.Instance.m_strMyId
				+ ", ruby " + CashManager.GameDiamond + ", gold " + CashManager.GameCoin + ", wing " + TicketCheck.getTicket);
		else
			output.WriteLine("[start] no home scene: " + (Application.QuitCount > 0 ? "the game quit"
				: scene.Form.gameObject.activeSelf ? "still on the account form" : "login did not finish"));
		// The player closes the app.
		Application.Quit();
		FrameLoop.Step();
		if (server != null) server.Stop();
		return home ? 0 : 1;
	}
}
