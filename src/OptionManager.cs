/*
 * Drives the options screen. Each time the panel is enabled, it fills the account, version and
 * ON/OFF toggle labels from the LoginManager, SoundManager and FacebookManager singletons, then
 * shows the main option page. Handlers named after buttons flip one setting and then call
 * CheckSoundLabel so the labels follow the new state. Mail, notice and store actions go through
 * Application.OpenURL. Logout, account linking and unregister go through popups whose confirm
 * callbacks end in LogoutComplete, which destroys the LoginManager object and reloads scene 0.
 * MainMenu.CheckPopup(true) before a popup is matched by ClosePopup or CheckPopup(false) when it
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionManager : MonoBehaviour
{
	/// <summary>
	/// Serializable so that a list of these can be edited in the Unity inspector.
	/// </summary>
	[Serializable]
	public class OptionButton
	{
		public GameObject target;

		public bool isSinglePlay;
	}

	/// <summary>
	/// Start shows exactly one of these two: the App Store object on iPhone, and the Google Play
	/// object on Android and every other platform. If either is unassigned, neither is changed.
	/// </summary>
	public GameObject m_objAdGooglePlay;

	public GameObject m_objAdAppStore;

	public GameObject m_objCoupon;

	public GameObject m_objOption;

	public GameObject m_objCredit;

	public GameObject m_objHowToPlay;

	public UILabel m_uiUserID;

	public UILabel m_uiVersion;

	public UILabel m_uiSFXLabel;

	public UILabel m_uiBGSoundLabel;

	public UILabel m_uiPushLabel;

	public UILabel m_uiKaTalkLabel;

	public UILabel m_uiKaPhotoLabel;

	public UILabel m_uiMemeberLabel;

	public string m_strTutorName = "titleTutor";

	/// <summary>
	/// Localization key for the member label. CheckSoundLabel strips the [SNS] token out of its
	/// localized text.
	/// </summary>
	public string m_strMemberLabel;

	public UISprite m_LogoutSprite;

	/// <summary>
	/// These sprite names are written into m_LogoutSprite by OptionSetting. An empty name leaves
	/// the current sprite unchanged.
	/// </summary>
	public string m_strNormalLogout;

	public string m_strKakaoLogout;

	public string m_strBandLogout;

	public string m_strFacebookLogout;

	public string m_strFacebookLogin;

	public GameObject m_objLogoutLabel;

	public UIButton m_uiUnregister;

	public MyPopupInfo m_LogoutPop;

	public MyPopupInfo m_UnregisterPop;

	public MyPopupInfo m_BugReportPop;

	public MyTutorial m_myTutorial;

	public string m_strNotice_iOS = "http://www.notice.example/game/notice/aw6h/apple/index.html";

	public string m_strNotice_AOS = "http://www.notice.example/game/notice/aw6h/google/index.html";

	public string m_strNotice_iOS_FB = "http://www.notice.example/game/notice/hero/apple/index.html";

	public string m_strNotice_AOS_FB = "http://www.notice.example/game/notice/hero/google/index.html";

	public string m_strNotice_iOS_FB_EN = "http://www.notice.example/game/notice/hero/apple/global.html";

	public string m_strNotice_AOS_FB_EN = "http://www.notice.example/game/notice/hero/google/global.html";

	public string m_strNotice_iOS_FB_JP = "http://www.notice.example/game/notice/hero/apple/japan.html";

	public string m_strNotice_AOS_FB_JP = "http://www.notice.example/game/notice/hero/google/japan.html";

	public string m_strNotice_iOS_FB_CN = "http://www.notice.example/game/notice/hero/apple/china.html";

	public string m_strNotice_AOS_FB_CN = "http://www.notice.example/game/notice/hero/google/china.html";

	public string m_strNotice_iOS_BD = "http://www.notice.example/game/notice/band/apple/index.html";

	public string m_strNotice_AOS_BD = "http://www.notice.example/game/notice/band/google/index.html";

	public string m_strNotice_iOS_BD_EN = "http://www.notice.example/game/notice/band/apple/global.html";

	public string m_strNotice_AOS_BD_EN = "http://www.notice.example/game/notice/band/google/global.html";

	public string m_strNotice_iOS_BD_JP = "http://www.notice.example/game/notice/band/apple/japan.html";

	public string m_strNotice_AOS_BD_JP = "http://www.notice.example/game/notice/band/google/japan.html";

	public string m_strNotice_iOS_BD_CN = "http://www.notice.example/game/notice/band/apple/china.html";

	public string m_strNotice_AOS_BD_CN = "http://www.notice.example/game/notice/band/google/china.html";

	public Vector2 ButtonPosition = new Vector2(-224f, 150f);

	public Vector2 ButtonAmount = new Vector2(284f, 0f);

	public List<OptionButton> optionButtons;

	/// <summary>
	/// Taken from LoginManager in Start, so it is still unset during the first OnEnable, which
	/// Unity runs before Start.
	/// </summary>
	private MyWebView m_myWebView;

	/// <summary>
	/// Lets MessageButton run only one SetMyReceiveState round trip at a time. It is cleared when
	/// that coroutine finishes.
	/// </summary>
	private bool isReceiveResult;

	private bool isSendMail;

	/// <summary>
	/// Profile as last loaded by CheckSoundLabel when the photo label exists. PhotoButton picks its
	/// branch on whether this is null.
	/// </summary>
	private ProfileData _loadProfile;

	/// <summary>
	/// Scratch profile that PhotoButton reuses. It is saved locally only once the server call
	/// reports back.
	/// </summary>
	private ProfileData _profileInfo;

	/// <summary>
	/// Blocks a second Facebook login from Logout while one is pending. It is reset inside the
	/// login callback.
	/// </summary>
	private bool isLoginFacebook;

	/// <summary>
	/// Set by OptionSetting: empty for a Korean system language and _en for any other.
	/// </summary>
	private string m_strLanguage = string.Empty;

	/// <summary>
	/// Runs every time the panel is shown, so reopening it picks up the current state. Order:
	/// account and version labels, then page visibility, then toggle labels.
	/// </summary>
	private void OnEnable()
	{
		OptionSetting();
		ShowOption();
		CheckSoundLabel();
	}

	/// <summary>
	/// Runs once, after the first OnEnable.
	/// </summary>
	private void Start()
	{
		m_myWebView = LoginManager.Instance.m_MyNoticeWebview;
		if (m_objAdGooglePlay != null && m_objAdAppStore != null)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				m_objAdGooglePlay.SetActive(true);
				m_objAdAppStore.SetActive(false);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				m_objAdGooglePlay.SetActive(false);
				m_objAdAppStore.SetActive(true);
			}
			else
			{
				m_objAdGooglePlay.SetActive(true);
				m_objAdAppStore.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Refreshes every toggle label, not only the sound ones, and skips any label that is
	/// unassigned. Values use NGUI colour markup: [b3fbff] for ON and [8e8e8e] for OFF, each closed
	/// by [-].
	/// </summary>
	private void CheckSoundLabel()
	{
		if (m_uiSFXLabel != null)
		{
			if (SoundManager.Instance.m_bEffectSoundMute)
			{
				m_uiSFXLabel.text = "[8e8e8e]OFF[-]";
			}
			else
			{
				m_uiSFXLabel.text = "[b3fbff]ON[-]";
			}
		}
		if (m_uiBGSoundLabel != null)
		{
			if (SoundManager.Instance.m_bBGSoundMute)
			{
				m_uiBGSoundLabel.text = "[8e8e8e]OFF[-]";
			}
			else
			{
				m_uiBGSoundLabel.text = "[b3fbff]ON[-]";
			}
		}
		// Only this label checks LoginManager.Instance for null before reading it.
		if (m_uiPushLabel != null && LoginManager.Instance != null)
		{
			if (LoginManager.Instance.GetNotificationState())
			{
				m_uiPushLabel.text = "[b3fbff]ON[-]";
			}
			else
			{
				m_uiPushLabel.text = "[8e8e8e]OFF[-]";
			}
		}
		if (m_uiKaTalkLabel != null)
		{
			// A blocked Facebook message state forces OFF whatever the receive setting is. ON
			// needs both unblocked messaging and the receive state enabled.
			if (FacebookManager.Instance.messageBlocked)
			{
				m_uiKaTalkLabel.text = "[8e8e8e]OFF[-]";
			}
			else if (!LoginManager.Instance.GetMyReceiveState)
			{
				m_uiKaTalkLabel.text = "[8e8e8e]OFF[-]";
			}
			else
			{
				m_uiKaTalkLabel.text = "[b3fbff]ON[-]";
			}
		}
		if (m_uiKaPhotoLabel != null)
		{
			// Reloads the profile on each refresh, which also updates _loadProfile for
			// PhotoButton. A null profile leaves the label text as it was.
			_loadProfile = LoginManager.Instance.LoadProfile();
			if (_loadProfile != null)
			{
				if (!_loadProfile._bShow)
				{
					m_uiKaPhotoLabel.text = "[8e8e8e]OFF[-]";
				}
				else
				{
					m_uiKaPhotoLabel.text = "[b3fbff]ON[-]";
				}
			}
		}
		if (m_uiMemeberLabel != null)
		{
			// Example: a localized text of "Linked [SNS]" is shown as "Linked ".
			m_uiMemeberLabel.text = Localization.instance.Get(m_strMemberLabel).Replace("[SNS]", string.Empty);
		}
	}

	private void SFXButton()
	{
		// Passes the inverse of the current mute flag, so each press toggles it. The label refresh
		// follows straight after.
		SoundManager.Instance.MuteEffectSound(!SoundManager.Instance.m_bEffectSoundMute);
		CheckSoundLabel();
	}

	private void BGSoundButton()
	{
		SoundManager.Instance.MuteBGSound(!SoundManager.Instance.m_bBGSoundMute);
		CheckSoundLabel();
	}

	/// <summary>
	/// If messaging is blocked, shows an error popup instead of toggling. Otherwise it starts the
	/// coroutine by name unless one is already pending.
	/// </summary>
	private void MessageButton()
	{
		if (!FacebookManager.Instance.messageBlocked)
		{
			if (!isReceiveResult)
			{
				isReceiveResult = true;
				StartCoroutine("SetMyReceiveState");
			}
		}
		else if (LoginManager.Instance != null)
		{
			LoginManager.Instance.ShowErrorMessage("KAKAO_BLOCKED", ClosePopup, ClosePopup);
		}
	}

	/// <summary>
	/// With a loaded profile, flips the show flag and sends only the fields GetChangeData reports
	/// as changed; an empty result sends nothing. Without one, it builds a full profile from the
	/// Facebook name and image with show off and sends all of it. In both cases the local save and
	/// label refresh wait for the setProfile callback.
	/// </summary>
	private void PhotoButton()
	{
		if (_loadProfile != null)
		{
			if (_profileInfo == null)
			{
				_profileInfo = new ProfileData();
			}
			_profileInfo._strThumbnail = _loadProfile._strThumbnail;
			_profileInfo._strNickName = _loadProfile._strNickName;
			_profileInfo._bShow = !_loadProfile._bShow;
			string changeData = _profileInfo.GetChangeData(_loadProfile);
			if (!string.IsNullOrEmpty(changeData))
			{
				LoginManager.Instance.setProfile(changeData, delegate
				{
					LoginManager.Instance.SaveProfile(_profileInfo);
					CheckSoundLabel();
				});
			}
		}
		else
		{
			if (_profileInfo == null)
			{
				_profileInfo = new ProfileData();
			}
			_profileInfo._strThumbnail = LoginManager.Instance.SetProfileURL(FacebookManager.Instance._profileImageUrl);
			_profileInfo._strNickName = FacebookManager.Instance._userName;
			_profileInfo._bShow = false;
			LoginManager.Instance.setProfile(_profileInfo.GetStringALL(), delegate
			{
				LoginManager.Instance.SaveProfile(_profileInfo);
				CheckSoundLabel();
			});
		}
	}

	public void QAButton()
	{
		SendQA();
	}

	/// <summary>
	/// QAButton uses the default X and BugReport passes O. ClosePopup runs right after the
	/// coroutine is started, without waiting for the mail.
	/// </summary>
	public void SendQA(string isBugReport = "X")
	{
		StartCoroutine("SendQAwithURL", isBugReport);
		ClosePopup();
	}

	/// <summary>
	/// Builds a mailto link with a percent-encoded subject and body. The body carries the user ID,
	/// server version, build version, device model and OS.
	/// </summary>
	public void SendQAwithURL(string isBugReport)
	{
		string address = "support@contact.example";
		string subject = EscapeURL("버그 리포트 / 기타 문의사항");
		string body = EscapeURL("이 곳에 내용을 작성해주세요.\n\n\n\n________ID : " + LoginManager.Instance.m_strMyId + "\n\nServerVersion : " + LoginManager.Instance.getServerVersion + "\n\nm_strBuildVersion : " + LoginManager.Instance.m_strBuildVersion + "\n\n________Device Model : " + SystemInfo.deviceModel + "\n\nDevice OS : " + SystemInfo.operatingSystem + "\n\n________");
		Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + body);
	}

	private string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	public void BugReport()
	{
		if (isSendMail)
		{
			return;
		}
		if (LoginManager.Instance != null)
		{
			isSendMail = true;
			SendQA("O");
			isSendMail = false;
		}
		else
		{
			Debug.LogError(string.Empty);
		}
	}

	/// <summary>
	/// Waits for LoginManager's own coroutine to end before it refreshes the labels and releases
	/// the isReceiveResult guard. If that coroutine never ends, MessageButton stays blocked.
	/// </summary>
	public IEnumerator SetMyReceiveState()
	{
		yield return StartCoroutine(LoginManager.Instance.SetMyReceiveState());
		CheckSoundLabel();
		isReceiveResult = false;
	}

	/// <summary>
	/// Unregister is enabled only while logged in. A user who is logged in without isAccount gets
	/// the Facebook logout or login sprite, chosen by FB.IsLoggedIn, and the logout label is
	/// hidden. Account users and logged-out users get the normal sprite with the label shown.
	/// </summary>
	private void OptionSetting()
	{
		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			m_strLanguage = string.Empty;
		}
		else
		{
			m_strLanguage = "_en";
		}
		if (m_uiUnregister != null)
		{
			if (!LoginManager.isLogin)
			{
				m_uiUnregister.isEnabled = false;
			}
			else
			{
				m_uiUnregister.isEnabled = true;
			}
		}
		if (m_LogoutSprite != null)
		{
			if (LoginManager.isLogin)
			{
				if (!LoginManager.isAccount)
				{
					if (m_objLogoutLabel != null)
					{
						m_objLogoutLabel.SetActive(false);
					}
					if (FB.IsLoggedIn)
					{
						if (!string.IsNullOrEmpty(m_strFacebookLogout))
						{
							m_LogoutSprite.spriteName = m_strFacebookLogout;
						}
					}
					else if (!string.IsNullOrEmpty(m_strFacebookLogin))
					{
						m_LogoutSprite.spriteName = m_strFacebookLogin;
					}
				}
				else
				{
					if (m_objLogoutLabel != null)
					{
						m_objLogoutLabel.SetActive(true);
					}
					if (!string.IsNullOrEmpty(m_strNormalLogout))
					{
						m_LogoutSprite.spriteName = m_strNormalLogout;
					}
				}
			}
			else
			{
				if (m_objLogoutLabel != null)
				{
					m_objLogoutLabel.SetActive(true);
				}
				if (!string.IsNullOrEmpty(m_strNormalLogout))
				{
					m_LogoutSprite.spriteName = m_strNormalLogout;
				}
			}
		}
		if (m_uiUserID != null)
		{
			if (LoginManager.isLogin)
			{
				if (LoginManager.Instance != null)
				{
					m_uiUserID.text = LoginManager.Instance.m_strMyId;
				}
			}
			else
			{
				// If logged in but LoginManager.Instance is null, the earlier text stays.
				m_uiUserID.text = "SINGLE_PLAY_MODE";
			}
		}
		if (m_uiVersion != null)
		{
			m_uiVersion.text = LoginManager.Instance.m_strBuildVersion;
		}
	}

	/// <summary>
	/// Trims NUL characters from both ends of the ID before copying. Outside Android, the
	/// confirmation shows only when the clipboard reads back non-empty. On Android it always shows,
	/// and MainMenu is told a popup is open.
	/// </summary>
	public void CopyID()
	{
		ClipboardHelper.clipBoard = LoginManager.Instance.m_strMyId.Trim('\0');
		if (Application.platform != RuntimePlatform.Android)
		{
			if (!string.IsNullOrEmpty(ClipboardHelper.clipBoard))
			{
				LoginManager.Instance.ShowErrorMessage(new Vector3(500f, 265f, 1f), string.Empty, "ID has been copied to clipboard.", ClosePopup, ClosePopup);
			}
		}
		else
		{
			MainMenu.Instance.CheckPopup(true);
			Debug.LogError("[dev]3");
			LoginManager.Instance.ShowErrorMessage(new Vector3(500f, 265f, 1f), string.Empty, "ID has been copied to clipboard.", ClosePopup, ClosePopup);
		}
	}

	/// <summary>
	/// ShowOption, ShowCredit and ShowHowToPlay each activate one of the three pages and hide the
	/// other two.
	/// </summary>
	private void ShowOption()
	{
		if (m_objOption != null)
		{
			m_objOption.SetActive(true);
			// The coupon object is hidden on iPhone and shown elsewhere, and it is only touched
			// when m_objOption is assigned.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				m_objCoupon.SetActive(false);
				Debug.LogError("쿠폰을 안보여준다.");
			}
			else
			{
				m_objCoupon.SetActive(true);
				Debug.LogError("쿠폰을 보여준다.");
			}
		}
		if (m_objCredit != null)
		{
			m_objCredit.SetActive(false);
		}
		if (m_objHowToPlay != null)
		{
			m_objHowToPlay.SetActive(false);
		}
	}

	private void ShowCredit()
	{
		if (m_objOption != null)
		{
			m_objOption.SetActive(false);
		}
		if (m_objCredit != null)
		{
			m_objCredit.SetActive(true);
		}
		if (m_objHowToPlay != null)
		{
			m_objHowToPlay.SetActive(false);
		}
	}

	private void ShowHowToPlay()
	{
		if (m_objOption != null)
		{
			m_objOption.SetActive(false);
		}
		if (m_objCredit != null)
		{
			m_objCredit.SetActive(false);
		}
		if (m_objHowToPlay != null)
		{
			m_objHowToPlay.SetActive(true);
		}
	}

	/// <summary>
	/// Chooses between two fixed pages by isIndoVersion.
	/// </summary>
	private void ShowNotice()
	{
		if (LoginManager.Instance.isIndoVersion)
		{
			Application.OpenURL("https://www.facebook.com/examplepublisher");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/examplestudio/");
		}
	}

	private void ShowReview()
	{
		LoginManager.Instance.ShowReview();
	}

	private void ShowCrossBanner(int nType)
	{
		LoginManager.Instance.ShowCrossBanner(nType);
		Debug.LogError("CrossBanner Click: " + nType);
	}

	/// <summary>
	/// Turning notifications off asks for confirmation first. The change, the label refresh and
	/// clearing the popup flag all happen in the confirm callback. Turning them on applies at once.
	/// </summary>
	public void SetNotification()
	{
		if (LoginManager.Instance != null)
		{
			if (LoginManager.Instance.GetNotificationState())
			{
				MainMenu.Instance.CheckPopup(true);
				Debug.LogError("[dev]4");
				LoginManager.Instance.ShowErrorMessage("SET_PUSH_OFF", delegate
				{
					LoginManager.Instance.SetNotification(false);
					CheckSoundLabel();
					MainMenu.Instance.CheckPopup(false);
				}, ClosePopup);
			}
			else
			{
				LoginManager.Instance.SetNotification(true);
				CheckSoundLabel();
			}
		}
	}

	public void ReviewTutorial()
	{
		if (m_myTutorial != null)
		{
			m_myTutorial.ResetTutorial(null);
		}
	}

	public void ShumupBanner()
	{
		Debug.LogError("ShumupBanner");
		Application.OpenURL("http://play.google.com/store/apps/dev?id=DEVELOPER_ID");
	}

	/// <summary>
	/// Three paths. An account login opens the logout popup, which confirms into LogoutOK. If
	/// Facebook is uninitialized or logged out, a Facebook login runs to link the account. If
	/// Facebook is logged in, the user is asked to unlink, and LogoutCompleteSimple2 carries out
	/// the logout.
	/// </summary>
	private void Logout()
	{
		if (LoginManager.isAccount)
		{
			m_LogoutPop.SetInfo(LoginManager.Instance.m_objCenter, LogoutOK, null);
		}
		else if (!FB.IsInitialized || !FB.IsLoggedIn)
		{
			if (!isLoginFacebook)
			{
				isLoginFacebook = true;
				FacebookManager.Instance.CallFBLogin(delegate (bool _isSuccess)
				{
					if (_isSuccess)
					{
						// FindUID returns the ID tied to this Facebook user. Empty means none, so
						// the current ID gets registered to it. A matching ID and a different ID
						// both show the link-complete popup.
						LoginManager.Instance.FindUID(FB.UserId, delegate (string _strInfo)
						{
							Debug.Log(LoginManager.Instance.m_strMyId);
							Debug.Log(FB.UserId);
							if (string.IsNullOrEmpty(_strInfo))
							{
								LoginManager.Instance.RegisterFacebook(LoginManager.Instance.m_strMyId, FB.UserId, delegate (short _sInfo)
								{
									// A register result of 1 or 2 counts as success; any other
									// value shows the link error. Every popup in this login flow
									// confirms or cancels into LogoutCompleteSimple3.
									if (_sInfo == 1 || _sInfo == 2)
									{
										MainMenu.Instance.CheckPopup(true);
										Debug.LogError("[dev]5:페이스북 계정에 해당하는  UID 신규등록->앱재실행");
										LoginManager.Instance.ShowErrorMessage("LINK_SNS_COMPLETE", LogoutCompleteSimple3, LogoutCompleteSimple3);
									}
									else
									{
										MainMenu.Instance.CheckPopup(true);
										Debug.LogError("[dev]6");
										Debug.LogError("logout type3:단지 페이스북 로그아웃->앱재실->로그인 선택창을 보여준다.");
										LoginManager.Instance.ShowErrorMessage("LINK_SNS_ERR", LogoutCompleteSimple3, LogoutCompleteSimple3);
									}
								});
							}
							else if (_strInfo.Equals(LoginManager.Instance.m_strMyId))
							{
								MainMenu.Instance.CheckPopup(true);
								Debug.LogError("[dev]7:페이스북 계정에 해당하는  UID가 현재의 UID와 같다.");
								LoginManager.Instance.ShowErrorMessage("LINK_SNS_COMPLETE", LogoutCompleteSimple3, LogoutCompleteSimple3);
							}
							else
							{
								MainMenu.Instance.CheckPopup(true);
								Debug.LogError("[dev]8:페이스북 계정에 해당하는  UID가 현재의 UID와 다르다. 다시 로그인 할때 페이스북 계정에 해당하는 UID로 바꿔준다.");
								LoginManager.Instance.ShowErrorMessage("LINK_SNS_COMPLETE", LogoutCompleteSimple3, LogoutCompleteSimple3);
							}
						});
					}
					else
					{
						MainMenu.Instance.CheckPopup(true);
						Debug.LogError("[dev]9");
						LoginManager.Instance.ShowErrorMessage("LOGIN_SNS_ERR", ClosePopup, ClosePopup);
					}
					// Cleared as soon as the login callback body runs, before FindUID or
					// RegisterFacebook report back, so only the login step itself is guarded.
					isLoginFacebook = false;
				});
			}
		}
		else
		{
			MainMenu.Instance.CheckPopup(true);
			LoginManager.Instance.ShowErrorMessage("LINK_SNS_LOGOUT", LogoutCompleteSimple2, ClosePopup);
		}
	}

	/// <summary>
	/// Shared close handler for the popups: sets MyAndroidBackKey.isInactive and tells MainMenu
	/// that no popup is open.
	/// </summary>
	public void ClosePopup()
	{
		MyAndroidBackKey.isInactive = true;
		MainMenu.Instance.CheckPopup(false);
	}

	/// <summary>
	/// The three LogoutCompleteSimple variants differ only in what they do before LogoutComplete.
	/// This one deletes the saved MyUID key and logs out of Facebook.
	/// </summary>
	public void LogoutCompleteSimple()
	{
		PlayerPrefs.DeleteKey("MyUID");
		PlayerPrefs.Save();
		FB.Logout();
		LogoutComplete();
		MyAndroidBackKey.isInactive = true;
		MainMenu.Instance.CheckPopup(false);
	}

	public void LogoutCompleteSimple2()
	{
		// Shows the login button next time and turns Facebook auto login off, then logs out of
		// Facebook.
		PlayerPrefs.SetInt("ShowLoginButton", 1);
		PlayerPrefs.SetInt("FacebookAutoLogin", 0);
		PlayerPrefs.Save();
		FB.Logout();
		LogoutComplete();
		MyAndroidBackKey.isInactive = true;
		MainMenu.Instance.CheckPopup(false);
	}

	public void LogoutCompleteSimple3()
	{
		// Hides the login button and turns Facebook auto login on, and does not log out of
		// Facebook, so the reloaded scene can sign in again with the linked account.
		PlayerPrefs.SetInt("ShowLoginButton", 0);
		PlayerPrefs.SetInt("FacebookAutoLogin", 1);
		PlayerPrefs.Save();
		LogoutComplete();
		MyAndroidBackKey.isInactive = true;
		MainMenu.Instance.CheckPopup(false);
	}

	/// <summary>
	/// Lets LoginManager finish its logout, then destroys its GameObject so that singleton does not
	/// carry into the reload. Unity applies Destroy at the end of the frame. Garbage collection and
	/// unloading of unused assets then run before scene 0 is loaded.
	/// </summary>
	public void LogoutComplete()
	{
		Debug.LogError("LogoutComplete_1");
		LoginManager.Instance.LogoutComplete(false);
		Debug.LogError("LogoutComplete_2");
		LoginManager instance = LoginManager.Instance;
		UnityEngine.Object.Destroy(instance.gameObject);
		Debug.LogError("LogoutComplete_4");
		instance = null;
		GC.Collect();
		Resources.UnloadUnusedAssets();
		Application.LoadLevel(0);
		MyAndroidBackKey.isInactive = true;
		MainMenu.Instance.CheckPopup(false);
	}

	/// <summary>
	/// Logged in without isAccount goes to the LoginManager logout method below, only if Instance
	/// exists. Any other state goes to onLogoutComplete.
	/// </summary>
	public void LogoutOK()
	{
		Debug.Log("Logout Ok");
		if (!LoginManager.isAccount && LoginManager.isLogin)
		{
			if (LoginManager.Instance != null)
			{
				LoginManager.Instance.KakaoLogout();
			}
		}
		else
		{
			LoginManager.Instance.onLogoutComplete();
		}
	}

	/// <summary>
	/// Only opens the confirm popup; UnregisterOK does the work.
	/// </summary>
	private void Unregister()
	{
		if (m_UnregisterPop != null)
		{
			MainMenu.Instance.CheckPopup(true);
			Debug.LogError("[dev]10");
			m_UnregisterPop.SetInfo(LoginManager.Instance.m_objCenter, UnregisterOK, ClosePopup);
		}
	}

	public void UnregisterOK()
	{
		Debug.Log("Unregister Ok");
		if (LoginManager.Instance != null)
		{
			LoginManager.Instance.Unregister();
		}
		// The popup flag is cleared even when LoginManager is missing.
		MainMenu.Instance.CheckPopup(false);
	}

	public void SingleLogout()
	{
	}
}
