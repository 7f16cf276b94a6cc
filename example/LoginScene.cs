// The engine's part of the title scene: the objects and fields the scene file would give the login
// screen, built in code (the start program and the login tests both use it), and what the player
// sees of it read back (the login label, the open popups).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public sealed class LoginScene
{
	public LoginManager Login;
	public GameObject Guest, Sns, Account;
	public NewLoginForm Form;

	public static LoginScene Build(string host, int port)
	{
		LoginScene s = new LoginScene();
		new GameObject("FacebookManager").AddComponent<FacebookManager>();
		// The missions' manager lives from the title on: a new day's login resets its day counters.
		new GameObject("MissionManager").AddComponent<MissionManager>();
		GameObject root = new GameObject("LoginManager");
		LoginManager m = s.Login = root.AddComponent<LoginManager>();
		m.m_strServerHost = host;
		m.m_nServerPort = port;
		m.nativePlugins = root.AddComponent<VoxelBusters.NativePlugins.NativePlugins>();
		m.googleAnalytics = root.AddComponent<GoogleAnalytics>();
		m.m_InAppList.Add(new InAppInfo { _ItemCode = eItemCode.InApp_Ruby_01, _ItemValue = 10, _FBSKU = "ruby_01" });
		m.m_uiLoginInfo = new GameObject("LoginInfo").AddComponent<UILabel>();
		// The manager's own popup parent and loading mark go with it from scene to scene.
		m.m_objLoading = new GameObject("Loading");
		m.m_objLoading.transform.parent = root.transform;
		m.m_objLoading.SetActive(false);
		m.m_objError = new GameObject("Error");
		m.m_objError.SetActive(false);
		m.m_objCenter = new GameObject("Center");
		m.m_objCenter.transform.parent = root.transform;
		m.m_MessagePop = FrameLoop.Prefab(MyPopupDialog.Create(null).gameObject).GetComponent<MyPopupDialog>();
		// The title scene's table has the guest-save warning as well.
		m.m_Errors.Add(new MyErrorPopupInfo { ErrorCode = "OFFLINE_DELETE", TitleKey = "OFFLINE_DELETE_TITLE", TextKey = "OFFLINE_DELETE_TEXT" });
		m.objLoginButtons = new GameObject("LoginButtons");
		s.Guest = s.Button("Guest", true);
		s.Sns = s.Button("SNS", false);

		GameObject form = new GameObject("NewLoginForm");
		s.Form = form.AddComponent<NewLoginForm>();
		s.Form.m_uiID = new GameObject("ID").AddComponent<UIInput>();
		s.Form.m_uiPassword = new GameObject("Password").AddComponent<UIInput>();
		s.Form.m_uiID.transform.parent = s.Form.m_uiPassword.transform.parent = form.transform;
		form.SetActive(false);
		s.Account = new GameObject("Account");
		s.Account.transform.parent = m.objLoginButtons.transform;
		s.Account.AddComponent<LoginButtonCN>().loginForm = s.Form;
		return s;
	}

	GameObject Button(string name, bool guest)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = Login.objLoginButtons.transform;
		LoginButton b = go.AddComponent<LoginButton>();
		b.m_bGuest = guest;
		b.m_uiLoginInfo = Login.m_uiLoginInfo;
		b.m_objProgress = Login.m_objLoading;
		b.m_objButtons = Login.objLoginButtons;
		return go;
	}

	public List<MyPopupDialog> Popups()
	{
		return new List<MyPopupDialog>(Login.m_objCenter.GetComponentsInChildren<MyPopupDialog>());
	}

	// The table code whose title and text the popup shows ("" for the untabled message popup).
	public string CodeOf(MyPopupDialog pop)
	{
		MyErrorPopupInfo info = Login.m_Errors.Find(e => Localization.instance.Get(e.TitleKey) == pop.m_uiTitle.text
			&& Regex.IsMatch(pop.m_uiText.text, "^" + Regex.Replace(Regex.Escape(Localization.instance.Get(e.TextKey)), @"\\\{\d+}", ".*") + "$"));
		return info == null ? "" : info.ErrorCode;
	}
}
