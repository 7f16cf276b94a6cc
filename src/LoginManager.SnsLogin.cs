/*
 * Handles login, logout and unregistration through Facebook and other sign-in callbacks. It also
 * builds the binary requests sent to the game server, shows error popups chosen by code, and sets
 * up Google in-app billing and applies purchases. Each request is written with a BinaryWriter into
 * a byte array sized as body size plus HEADER_SIZE plus HEADER_LENGTH, header first, and then
 * passed to Send. Every successful login takes the same path: it sets isLogin, stores agreement in
 * PlayerPrefs, calls ResetData and starts the StartLogin coroutine by name, which lets
 * LocalUserFailed stop it. Several coroutines poll shared flags (isLocalUser, isInitInApp,
 * isQueryInventory) that callbacks set, and each finishes only once its flag turns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

public partial class LoginManager : MonoBehaviour
{
	/// <summary>
	/// Serializes a connect request in this order: header size and protocol, the four m_s fields,
	/// the fixed-width ID, a length-prefixed friend list and, for protocol 1448 only, a second
	/// length-prefixed list. The array is sized from _header.size, so that size must count every
	/// body byte written here. A field that fails is skipped inside its try block and its bytes
	/// stay zero, so the rest of the packet is still written.
	/// </summary>
	public byte[] PacketConnectReq(_CONNECT_MULTIV_REQ _req)
	{
		byte[] ret = new byte[_req._header.size + HEADER_SIZE + HEADER_LENGTH];
		// The stream writes straight into ret and cannot grow, so closing it below leaves the
		// returned array filled.
		MemoryStream ms = new MemoryStream(ret, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(_req._header.size);
		bw.Write(_req._header.protocol);
		bw.Write(_req.m_sOS);
		bw.Write(_req.m_sVersion);
		bw.Write(_req.m_sCurLogNum);
		bw.Write(_req.m_sCurEventNum);

		// The ID always takes exactly USER_ID_SIZE bytes, and any unused tail stays zero. If
		// the ID is missing or its encoding is longer, GetBytes throws and the field stays all
		// zero.
		byte[] strUserID = new byte[USER_ID_SIZE];
		try{
			Debug.Log(_req.m_strMyID);
			Encoding.UTF8.GetBytes(_req.m_strMyID, 0, _req.m_strMyID.Length, strUserID, 0);
		}
		catch(System.Exception e)
		{
			MyDebug (e.ToString());
		}
		bw.Write(strUserID);
		
		bw.Write(_req.m_sFriendContentSize);
		try{
			// The buffer is sized by the declared content size, the list's UTF-8 byte count.
			byte[] FriendList = new byte[_req.m_sFriendContentSize];
			// Example: "héllo" has 5 characters but 6 UTF-8 bytes, so the content size must be 6;
			// with 5, GetBytes throws, none of the list is written and its bytes stay zero after
			// the already written size.
			Encoding.UTF8.GetBytes(_req.m_strFriendList, 0, _req.m_strFriendList.Length, FriendList, 0);
			bw.Write(FriendList);
		}
		catch(System.Exception e)
		{
			MyDebug (e.ToString());
		}
		// The second size field and list are written only for protocol 1448; for any other
		// protocol the packet ends after the first list.
		if (_req._header.protocol == 1448)
		{
			bw.Write(_req.m_sFriendContentSize2);
		
			try{
				byte[] FriendList2 = new byte[_req.m_sFriendContentSize2];
				Encoding.UTF8.GetBytes(_req.m_strFriendList2, 0, _req.m_strFriendList2.Length, FriendList2, 0);
			
				bw.Write(FriendList2);
			}
			catch(System.Exception e)
			{
				MyDebug (e.ToString());
			}
		}
		
		bw.Close();
		ms.Close();
		ms.Dispose();
		return ret;
	}
	public void SendConnectReq(_CONNECT_MULTIV_REQ _req)
	{
		byte[] sendData = PacketConnectReq(_req);
		Send(sendData);
	}
	// debug //////
	public void MyDebug(string _contents)
	{
		// Messages build up in m_strDebug, one per line, and the whole log is shown in the first
		// UILabel under m_objDebug; without that object each message goes to the Unity console
		// instead.
		if(m_objDebug != null)
		{
			m_strDebug += _contents + "\n";
			m_objDebug.SetActive(true);
			
			UILabel lbDebug = m_objDebug.GetComponentInChildren<UILabel>();
			if(lbDebug != null)
			{
				lbDebug.text = m_strDebug;
			}
		}
		else
		{
			Debug.Log(_contents);
		}
	}
	/// <summary>
	/// Hides the on-screen log and clears the stored text, so the next MyDebug call starts a fresh
	/// log.
	/// </summary>
	public void HideDebug()
	{
		if(m_objDebug != null)
		{
			m_objDebug.SetActive(false);
		}
		
		m_strDebug = string.Empty;
	}

	#region SNS Login
	/// <summary>
	/// Does nothing while already logged in; otherwise it hides the login button and leaves the
	/// outcome to FacebookLoginComplete.
	/// </summary>
	public void SNSLogin()
	{
		if(isLogin)
		{
			return;
		}
		HideLoginButton();
		FacebookManager.Instance.CallFBLogin(FacebookLoginComplete);
	}

	/// <summary>
	/// Only the exact string "SUCCESS" logs in. "FAIL" just brings the login button back, and any
	/// other string is used as an error code for ShowErrorMessage, which shows nothing if that code
	/// has no entry.
	/// </summary>
	public void BandLoginComplete(string _result)
	{
		if (_result == "SUCCESS")
		{
			// 로그인 성공!
			isLogin = true;
			HideLoginButton();

			PlayerPrefs.SetString("MyAgree", "Complete");
			PlayerPrefs.Save();

			ResetData();
			StartCoroutine("StartLogin");
		}
		else
		{
			// 로그인 실패
			if (_result != "FAIL")
			{
				// Passing null for the params argument gives a null _strContents, which
				// ShowErrorMessage checks before setting prefixes.
				this.ShowErrorMessage(_result, null, null, null);
			}

			isLogin = false;
			ShowLoginButton();
		}
	}

	public void FacebookLoginComplete(bool _isLogin)
	{
		isLogin = _isLogin;
		if (isLogin)
		{
			// 로그인 성공!
			HideLoginButton();

			PlayerPrefs.SetString("MyAgree", "Complete");
			PlayerPrefs.Save();

			ResetData();

			Debug.LogError("FacebookLoginComplete:StartLogin");
			StartCoroutine("StartLogin");
		}
		else
		{
			// 로그인 실패
			// 로그인 화면 안보이게 하는 옵션이 꺼져있을때는 다시 로그인 팝업 출력
			int nShowLogin = PlayerPrefs.GetInt("ShowLoginButton", 0);

			int nAutoLogin = PlayerPrefs.GetInt("FacebookAutoLogin", 0);

			// On failure: a ShowLoginButton pref other than 0 shows the button. Otherwise
			// FacebookAutoLogin 1 starts StartLogin without ResetData. Otherwise a stored MyUID
			// leads to GuestLogin, and with no MyUID the button is shown. Example: ShowLoginButton
			// 0, FacebookAutoLogin 0 and MyUID present ends in GuestLogin.
			if (nShowLogin == 0)
			{
				if (nAutoLogin == 1)
				{
					HideLoginButton();

					PlayerPrefs.SetString("MyAgree", "Complete");
					PlayerPrefs.Save();

					StartCoroutine("StartLogin");
				}
				else
				{
					if (!PlayerPrefs.HasKey("MyUID"))		// 최초실행
					{
						ShowLoginButton();
					}
					else									// 이미 플레이한 적있음
					{
						GuestLogin();
					}
				}
			}
			else
			{
				ShowLoginButton();
			}
		}
	}

	// Login Kakao
	void onLoginComplete()
	{
		// Same success path as the other login callbacks; ResetData runs before StartLogin begins.
		isLogin = true;
		HideLoginButton();

		PlayerPrefs.SetString("MyAgree", "Complete");
		PlayerPrefs.Save();

		ResetData();
		StartCoroutine("StartLogin");
	}

	void onLoginError(string status, string message)
	{
		// Logs status and message through MyDebug and brings the login button back for another
		// try.
		isLogin = false;
		MyDebug("[Kakao] Login Error (" + status + ") : " + message);
		ShowLoginButton();
	}

	public void KakaoLogout()
	{
		// When logged in on a device outside test mode, only the Facebook logout is requested
		// here. In the editor or in test mode the logout finishes at once through
		// onLogoutComplete. When not logged in, the stored localUser key is removed before
		// finishing.
		if (isLogin)
		{
			if (!UnityEngine.Application.isEditor && !isTest)
			{
				FacebookManager.Instance.CallFBLogout();
			}
			else
			{
				onLogoutComplete();
			}
		}
		else
		{
			if (PlayerPrefs.HasKey("localUser"))
			{
				PlayerPrefs.DeleteKey("localUser");
				PlayerPrefs.Save ();
			}
			onLogoutComplete();
		}
	}

	public void FacebookLogout()
	{
		
	}
	
	public void onLogoutComplete()
	{
		LogoutComplete();
	}
	
	public void LogoutComplete(bool isTitle = true)
	{
		// Clears login and settings flags, the temporary friend and invite lists, the agreement
		// and banner PlayerPrefs keys and the billing listener. MyUID is kept, so a later failed
		// Facebook login still counts as a returning player.
		isLogin = false;
		isServerData = false;

		// 셋팅 변수 초기화
		LoginManager.isSingle = false;
		LoginManager.isAccount = false;
		LoginManager.isDaily = false;
		isFirst = false;
		isTryInApp = false;

		isCrossPromotion = false;
		
		StartManager.InitFlag();

		// 임시 친구 정보 삭제
		DeleteFriendList();
		// 초대 리스트 초기화
		DeleteInviteList();

		if (PlayerPrefs.HasKey("isShowBanner"))
		{
			PlayerPrefs.DeleteKey("isShowBanner");
			PlayerPrefs.Save ();
		}
		if(PlayerPrefs.HasKey("MyAgree"))
		{
			PlayerPrefs.DeleteKey("MyAgree");
			PlayerPrefs.Save();
		}

		if (PlayerPrefs.HasKey("profileAgree"))
		{
			PlayerPrefs.DeleteKey("profileAgree");
			PlayerPrefs.Save();
		}

		if (PlayerPrefs.HasKey("isTryLoginFB"))
		{
			PlayerPrefs.DeleteKey("isTryLoginFB");
			PlayerPrefs.Save();
		}

		MyAgreements._isFirst = false;
		MyAgreements._isSecond = false;
		InAppUnsetting();
		
		ResetData();
		
		if (isTitle == true)
		{
			// With isTitle true, unused assets are unloaded before the first scene in the build is
			// loaded again; otherwise the method only calls Close.
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			Application.LoadLevel(0);
		}
		else
		{
			Close();
		}
	}
	
	void onLogoutError(string status, string message)
	{

	}
	#endregion // End SNS Login

	#region Regist or Getting UID
	public IEnumerator GetLocalUser()
	{
		// Finds the player's UID from the Facebook profile. A UID returned by FindUID is used if
		// there is one; otherwise the UID from GetMyUID is registered against the Facebook ID, and
		// result 3 falls back to GetNewUID. This method never resets isLocalUser, so the flag must
		// be false when the coroutine starts or the wait below ends at once.
		FacebookManager.Instance.CallAPI_Me(true, (isSuccess) => {
			if(isSuccess)
			{
				// Name and profile image URL are stored before the UID lookup, whatever it
				// returns.
				m_strMyNickName = FacebookManager.Instance._userName;
				m_strMyProfileURL = FacebookManager.Instance._profileImageUrl;

				Debug.Log("Find My UID with Facebook ID.");
				FindUID(FacebookManager.Instance._userId, (_strInfo) =>
				        {
					if(!string.IsNullOrEmpty(_strInfo))
					{
					m_strMyId = _strInfo;
					isLocalUser = true;
					}
					else
					{
					m_strMyId = GetMyUID();
					RegisterFacebook(m_strMyId, FacebookManager.Instance._userId, (_sInfo) =>
					                 {
					// Results 1 and 2 both finish the lookup; any result other than 1, 2 or 3 ends
					// the login through LocalUserFailed.
					if(_sInfo == 1)
					{
					isLocalUser = true;
					}
					else if(_sInfo == 2)
					{
						Debug.Log("Linked facebook.");
						isLocalUser = true;
					}
					else if(_sInfo == 3)
					{
						Debug.Log("Link failed facebook.");
						// 3 asks the server for a new UID. m_strMyId changes only when that
						// callback runs, so the log below shows the value at call time, and the
						// login goes on from the callback.
						GetNewUID(m_strMyId, FacebookManager.Instance._userId, (_newstrInfo) =>
						{
							m_strMyId = _newstrInfo;
							isLocalUser = true;
						});
						Debug.LogError("GetNewUID: " + m_strMyId);
					}
					else
					{
						LocalUserFailed();
					}
					});
					}
				});
			}
			else
			{
				Debug.LogError("CallAPI_failed:" + isSuccess);
				// 오류 처리
				LocalUserFailed();
			}

		});
		
		while(!isLocalUser)
		{
			yield return null;
		}
		
		Debug.Log("MyId : " + m_strMyId);
	}

	// With no UID to play under, the login stops with the error shown, and the wait above ends.
	void LocalUserFailed()
	{
		ShowError();
		// Stopping by name affects only coroutines started with that string, which is how every
		// StartLogin call in this file starts it.
		StopCoroutine("StartLogin");
		isLocalUser = true;
	}
	#endregion // End Regist or Getting UID

	#region Unregist User
	public void Unregister()
	{
		// Outside the editor and test mode, logs the Facebook SDK out if a session is open; the
		// local and server cleanup in onUnregisterComplete runs in every case.
		if (!UnityEngine.Application.isEditor && !isTest)
		{
			if (FB.IsLoggedIn == true)
			{
				FB.Logout();
			}
		}
		
		onUnregisterComplete();	
	}

	public void onUnregisterComplete()
	{	
		// 로컬 저장 데이터 삭제		
		if(PlayerPrefs.HasKey("NewGame"))
		{
			PlayerPrefs.DeleteKey("NewGame");
			PlayerPrefs.Save();
		}

		if(PlayerPrefs.HasKey("MyUID"))
		{
			PlayerPrefs.DeleteKey("MyUID");
			PlayerPrefs.Save();			
		}
		
		if(PlayerPrefs.HasKey("isShowBanner"))
		{
			PlayerPrefs.DeleteKey("isShowBanner");
			PlayerPrefs.Save();			
		}

		if(PlayerPrefs.HasKey("MyAgree"))
		{
			PlayerPrefs.DeleteKey("MyAgree");
			PlayerPrefs.Save();			
		}

		if(PlayerPrefs.HasKey("profileAgree"))
		{
			PlayerPrefs.DeleteKey("profileAgree");
			PlayerPrefs.Save();
		}

		
		InAppUnsetting();
		
		MyAgreements._isFirst = false;
		MyAgreements._isSecond = false;
		

		DeleteFriendList();

		// 저장되어 있는 파일 모두 삭제		
		DeleteAllFile();
		

		_PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
		req.size = 0;
		req.protocol = 2020;	// 2020
		
		// With size 0 the array holds only the header, HEADER_SIZE plus HEADER_LENGTH bytes.
		byte[] ret = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(ret, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(req.size);
		bw.Write(req.protocol);
		
		Send(ret);
	}
	
	void onUnregisterError(string status, string message)
	{

	}
	#endregion // End Unregist User
	
	#region Error
	public void ShowErrorMessage(string _code, MyPopupDialog.delegateDialogResult _ok = null, MyPopupDialog.delegateDialogResult _cancel = null, params string[] _strContents)
	{
		// Looks up _code in m_Errors and shows its popup under m_objCenter; with no list, an empty
		// list or an unknown code, nothing is shown. BLACK_USER and VERSION_ERROR end the game
		// from either button, and the server and network codes close first and quit from either
		// button. Only the BAND_ERROR codes and the final fallback use the caller's _ok, _cancel
		// and _strContents.
		if( (m_Errors != null) && (m_Errors.Count > 0) )
		{
			// 에러 코드를 이용햐여 출력해야하는 에러 메시지를 판단하여 출력
			MyErrorPopupInfo _find = m_Errors.Find(pop => pop.ErrorCode.Equals(_code));
			if(_find != null)
			{
				MyPopupDialog _pop = null;

				if(_code.Equals("BLACK_USER"))
				{
					// 블랙 유저는 확인 버튼 클릭 시 게임 종료
					_pop = _find.SetInfo(m_objCenter, new MyPopupDialog.delegateDialogResult(BlackUser), new MyPopupDialog.delegateDialogResult(BlackUser));
					_pop.SetPrefixes(new string[] { m_strMyId });
				}
				else if(_code.Equals("VERSION_ERROR"))
				{
					// 버전 체크 후 버전이 맞지 않다면 에러 메시지 출력, 확인 버튼 클릭 시 게임 종료
					_pop = _find.SetInfo(m_objCenter, new MyPopupDialog.delegateDialogResult(VersionError), new MyPopupDialog.delegateDialogResult(BlackUser));
				}
				else if(_code.Equals("SET_BLOCK_MESSAGE"))
				{
					// 쪽지 차단 팝업
					MainMenu.Instance.CheckPopup(true);
					Debug.LogError("[jdoe]1");
					_pop = _find.SetInfo(m_objCenter, new MyPopupDialog.delegateDialogResult(ReceiveOFF_OK), new MyPopupDialog.delegateDialogResult(ReceiveOFF_CANCEL));
				}
				else if(_code.Equals("SERVER_ERROR") || _code.Equals("DB_ERROR") || _code.Equals("ID_ERROR") || _code.Equals("NETWORK_ERROR") || _code.Equals("NETWORK_ERROR2") || _code.Equals("SESSION_REVOKE"))
				{
					Close();
					_pop = _find.SetInfo(m_objCenter, new MyPopupDialog.delegateDialogResult(QuitGame), new MyPopupDialog.delegateDialogResult(QuitGame));
				}
				else if(_code.Equals("REVIEW_EVENT"))
				{
					_pop = _find.SetInfo(m_objCenter, new MyPopupDialog.delegateDialogResult(ReviewEventOK), new MyPopupDialog.delegateDialogResult(ReviewEventLater));
				}
				else if(_code.Equals("BAND_ERROR_1001") || _code.Equals("BAND_ERROR_1002"))
				{
					_pop = _find.SetInfo(m_objCenter, _ok, _cancel);
					if(_strContents != null)
					{
						_pop.SetPrefixes(_strContents);
					}
				}
				else
				{
					_pop = _find.SetInfo(m_objCenter, _ok, _cancel);
					if(_strContents != null)
					{
						_pop.SetPrefixes(_strContents);
					}
				}
			}
		}
	}

	public void ShowReview()
	{
		if(isIndoVersion)
		{
			UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.astrowingsblitz.india");
		}
		else
		{
			UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.astrowings.sixheroes.facebook");
		}
	}

	public void ShowCrossBanner(int nType)
	{
		// Opens one of five store pages for values 1 to 5; any other nType does nothing.
		switch (nType)
		{
			case 1:
				UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.retroshooting.free");
				break;
			case 2:
				UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.icarus.free.market");
				break;
			case 3:
				UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=game.gallafen.awg.google.money");
				break;
			case 4:
				UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.aw.facebook");
				break;
			case 5:
				UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=torlalin.chocoapp.brickbreaker");
				break;
		}
	}

	public void ReviewEventOK()
	{
		// Marks the review event as done by storing -1, opens the store page for this build
		// variant, and grants the reward one second later through Invoke by name.
		MainMenu.Instance.CheckPopup(false);
		SetReviewPopup(false);
		PlayerPrefs.SetInt("ReviewEvent", -1);
		PlayerPrefs.Save();
		
		if(isIndoVersion)
		{
			UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.astrowingsblitz.india");
		}
		else
		{
			// 앱스토어 리뷰창으로 이동
			UnityEngine.Application.OpenURL("market://details?id=com.gallafen.astrowings.sixheroes.facebook");
		}
		Invoke("ReviewEventReward", 1.0f);


	}

	public void ReviewEventReward()
	{
		// 보석 10개 지급
		AddItem((ushort)IPACKET_ITEM_ORGIN_TYPE.RUBY, (ushort)10);
		ushort r = setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond));
		setR(r);
	}

	public void ReviewEventLater()
	{
		Debug.LogError("ReviewEventLater");
		// 횟수 체크 후 다음 번에 보여주기
		if (!PlayerPrefs.HasKey("ReviewEvent"))
		{
			PlayerPrefs.SetInt("ReviewEvent", 1);
			PlayerPrefs.Save();
		}
		else
		{
			int nCount = PlayerPrefs.GetInt("ReviewEvent");
			PlayerPrefs.SetInt("ReviewEvent", nCount + 1);
			PlayerPrefs.Save();
		}
		SetReviewPopup(false);
	}

	public void ShowErrorMessage(Vector3 _size, string _title, string _descript, MyPopupDialog.delegateDialogResult _OK = null, MyPopupDialog.delegateDialogResult _Cancel = null)
	{
		// Builds a popup from the given size, title and text instead of an error code; it needs
		// both m_MessagePop and m_objCenter and otherwise shows nothing.
		if(m_MessagePop != null && m_objCenter != null)
		{
			MyPopupDialog _pop = NGUITools.AddChild(m_objCenter, m_MessagePop.gameObject).GetComponent<MyPopupDialog>();
			_pop.InitDialog(_size, _title, _descript, _OK, _Cancel);
		}
	}
	#endregion // End Error

	#region InviteList
	public void SetInviteFriend(string _FriendID, ReceiveCallback _callback = null)
	{
		// Stores _callback in InviteFriendCallback and sends protocol 2215 with a body declared as
		// USER_ID_SIZE bytes; the friend ID's UTF-8 bytes follow the header and any unused rest of
		// that body stays zero.
		InviteFriendCallback = _callback;
		
		// 친구 초대를 서버로 요청하여 친구 동의를 처리
		_PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
		req.size = USER_ID_SIZE;
		req.protocol = 2215;	// 2215
		
		byte[] ret = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(ret, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(req.size);
		bw.Write(req.protocol);

		byte[] FriendID = new byte[_FriendID.Length];
		Encoding.UTF8.GetBytes(_FriendID, 0, _FriendID.Length, FriendID, 0);
		bw.Write(FriendID);
		
		Send(ret);
	}

	public void GetInviteListREQ(ReceiveCallback _callback = null)
	{
		// 초대 친구 리스트를 얻어오는 부분
		InviteListCallback = _callback;
		
		_PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
		req.size = 0;
		req.protocol = 2212;
		
		byte[] ret = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(ret, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(req.size);
		bw.Write(req.protocol);
		
		Send(ret);
	}

	public void AddInviteID(string _friendID)
	{
		// 서버로 보낸다음 초대 리스트 갱신
		if(m_InviteList != null)
		{
			m_InviteList.Add(_friendID);
		}
	}

	public void GetInviteList(List<string> _friendList)
	{
		// For each returned entry, marks the first non-friend whose ID is contained in that entry
		// as invited by setting _isSentWing; null or empty input changes nothing.
		if( _friendList != null && _friendList.Count > 0 )
		{
			foreach(string str in _friendList)
			{
				string friendId = str;

				FriendInfo _find = FriendManager.Instance.m_listNonFriends.Find(a => friendId.Contains(a._strID));
				if(_find != null)
				{
					Debug.Log("Name : " + _find._strName + ", ID : " + _find._strID);

					// 초대 친구 컬러 변경
					_find._isSentWing = true;
				}
			}
		}
	}
	#endregion // End InviteList

	private void BlackUser()
	{
		// Logs out first when logged in, then closes and quits; QuitGame calls Close again itself.
		if(isLogin)
		{
			KakaoLogout();
		}

		Close();
		QuitGame();
	}

	private void VersionError()
	{
		Close();

		// 앱스토어 or 구글 마켓으로 이동하여 업데이트하도록 유도
		if(isIndoVersion)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.gallafen.astrowingsblitz.india");
		}
		else
		{
			Application.OpenURL("market://details?id=com.gallafen.astrowings.sixheroes.facebook");
		}

		QuitGame();
	}

	// Android 종료
	public void QuitGame()
	{
		Close();
		// Unbinds the billing service only if a listener was registered, then quits the
		// application.
		if (GoogleIAB.listener != null)
		{
			GoogleIAB.unbindService();
			UnityEngine.Debug.LogError("QuitGame:unbindService");
		}
		else
		{
			UnityEngine.Debug.LogError("QuitGame:GoogleIAB.listener id null");
		}
		
		Debug.Log("Quit Game");
		Application.Quit();
	}
	
	public void InAppSetting()
	{
		Debug.Log("InAppSetting!!!!!!!!!!");
		// Registers the billing event handlers once by creating the listener. If a listener
		// already exists it sets isInitInApp directly, since InitInApp waits on that flag.
		if (GoogleIAB.listener == null)
		{
			Debug.LogError("Inapp callback 등록");
			GoogleIAB.listener = new IABListener();
			GoogleIAB.listener.billingSupportedEvent += billingSupportedEvent;
			GoogleIAB.listener.billingNotSupportedEvent += billingNotSupportedEvent;
			GoogleIAB.listener.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIAB.listener.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIAB.listener.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIAB.listener.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIAB.listener.purchaseFailedEvent += purchaseFailedEvent;
			GoogleIAB.listener.consumePurchaseSucceededEvent	+= consumePurchaseSucceededEvent;
			GoogleIAB.listener.consumePurchaseFailedEvent		+= consumePurchaseFailedEvent;
		}
		else
		{
			Debug.LogError("GoogleIAB.listener is not null");
			isInitInApp = true;
		}
	}

	void OnDestroy()
	{
		UnityEngine.Debug.LogError("LoginManager:OnDestroy1");
		UnityEngine.Debug.LogError("LoginManager:OnDestroy2");
		UnityEngine.Debug.LogError("LoginManager:OnDestroy3");
	}

	public void InAppUnsetting()
	{
		Debug.LogError("Inapp Unsetting");
		// Removes the handlers, unbinds the billing service and sets the listener to null, so a
		// later InAppSetting creates and registers a new one; does nothing when there is no
		// listener.
		if ( GoogleIAB.listener != null )
		{
			Debug.LogError("Inapp callback 등록해제");
			GoogleIAB.listener.billingSupportedEvent -= billingSupportedEvent;
			GoogleIAB.listener.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIAB.listener.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIAB.listener.queryInventoryFailedEvent -= queryInventoryFailedEvent;
			GoogleIAB.listener.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIAB.listener.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIAB.listener.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIAB.listener.consumePurchaseSucceededEvent	-= consumePurchaseSucceededEvent;
			GoogleIAB.listener.consumePurchaseFailedEvent		-= consumePurchaseFailedEvent;
			GoogleIAB.unbindService();
			GoogleIAB.listener = null;
		}
	}

	public IEnumerator InitInApp()
	{
		// Picks the billing key for the build variant and stops before init if the key is empty.
		// After init it waits for isInitInApp. Unless billing is unsupported, it then queries
		// inventory for each non-empty SKU of m_InAppList in that variant and waits for
		// isQueryInventory; with no SKUs it skips both the query and the wait.
		InAppSetting();

		// 구글 인앱 결제 초기화
		string _IABKey = string.Empty;

		if(isIndoVersion)
		{
			_IABKey = m_strFBIndoIABkey;
			UnityEngine.Debug.LogError("Initialize In App Purchase(Billing) -> Android(Indo)");
		}
		else
		{
			UnityEngine.Debug.LogError("Initialize In App Purchase(Billing) -> Android");
			_IABKey = m_strFBIABkey;
		}

		if(string.IsNullOrEmpty(_IABKey))
		{
			UnityEngine.Debug.LogError("In App Purchase(Billing) Key is Empty(null).");
			
			yield break;
		}

		GoogleIAB.init(_IABKey);
		GoogleIAB.setAutoVerifySignatures(true);

		while(!isInitInApp)
		{
			yield return null;
		}

		if(!isNotSupportIAB)
		{
			List<string> _SKU = new List<string>();
			foreach(InAppInfo _inapp in m_InAppList)
			{
				if(isIndoVersion)
				{
					if(string.IsNullOrEmpty(_inapp._FBINDOSKU) == false)
					{
						_SKU.Add(_inapp._FBINDOSKU);
					}
					else
					{
						Debug.LogError("InApp Init Error1-null(Indo)");
					}
				}
				else
				{
					if(string.IsNullOrEmpty(_inapp._FBSKU) == false)
					{
						_SKU.Add(_inapp._FBSKU);
					}
				}
			}

			if(_SKU.Count > 0)
			{
				UnityEngine.Debug.LogError("In App Purchase(Billing) SKU Count : " + _SKU.Count);
				// 인앱 상품 리스트 검색
				string[] arrSKU = _SKU.ToArray();			
				GoogleIAB.queryInventory(arrSKU);
				
				while(!isQueryInventory)
				{
					yield return null;
				}			
			}
			else
			{
				UnityEngine.Debug.LogError("SKU Empty.");
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Not Support InApp -> Android");
		}
		
		yield return null;
	}
	
	public void InAppResult(string receipt, InAppInfo _inApp)
	{
		// Result 1 means the receipt checked out: a heart purchase reports success to DataManager
		// and the purchase is applied through NoReceiptIapResult. Any other code reports failure
		// for hearts and shows INAPP_VERIFY_ERROR with the code as prefix, with VerifyError on
		// both buttons.
		PayReceiptCheck(receipt, (resultCode) => {
			Debug.LogError(string.Format("Check Receipt result {0}", resultCode));

			if(resultCode == 1)
			{
				if (_inApp._ItemCode == eItemCode.InApp_Heart_01)	// 하트 충전
				{
					DataManager.Instance.OnPurchaseHangarCashResult(true);
				}

				NoReceiptIapResult(_inApp);
			}
			else
			{
				if (_inApp._ItemCode == eItemCode.InApp_Heart_01)	// 하트 충전
				{
					DataManager.Instance.OnPurchaseHangarCashResult(false);
				}

				ShowErrorMessage("INAPP_VERIFY_ERROR", VerifyError, VerifyError, new string[] { resultCode.ToString() });
			}
		});
	}

	// 인앱 구매 후 갱신
	public void NoReceiptIapResult(InAppInfo _inApp)
	{	 
		// SetPayREQ reports whether this is a first purchase, and only then do InApp_Ruby_02 to
		// _06 grant _ItemValue diamonds. The grant goes through the INAPP_EVENT popup callback
		// when CashManager exists, or straight into GameDiamond when it does not. The other listed
		// codes grant nothing here.
		SetPayREQ((ushort)_inApp._ItemCode, (ushort)_inApp._InAppValue, (_isFirst) => {
			if(_isFirst)
			{
				switch(_inApp._ItemCode)
				{
					case eItemCode.Ruby:
						break;
					case eItemCode.Wing:
						break;
					case eItemCode.Gold:
						break;
					case eItemCode.InApp_Ruby_01:
						break;
					case eItemCode.InApp_Ruby_02:
					case eItemCode.InApp_Ruby_03:
					case eItemCode.InApp_Ruby_04:
					case eItemCode.InApp_Ruby_05:
					case eItemCode.InApp_Ruby_06:
						if(CashManager.Instance != null)
						{
							CashManager.Instance.ShowPopup("INAPP_EVENT", null, () =>
							                               {
								CashManager.Instance.EarnDiamond(_inApp._ItemValue);
							}, null);
						}
						else
						{
							CashManager.GameDiamond += _inApp._ItemValue;
						}
						break;
				}
			}

			// 배너광고 상태 갱신 요청
			if(!isLogin)
			{
				SetLocalUserInfo();
                SetBannerAD();
			}
			else
			{
				// 인앱 구매 진행 여부
				CashPopup.isPurchasing = false;
				SetBannerAD();
			}

		});
	}
	// 배너광고 상태 갱신 요청
	public void SetBannerAD()
	{
		// Clears the purchasing flag and starts SetBanner by name.
		CashPopup.isPurchasing = false;
		StartCoroutine("SetBanner");
	}
	public IEnumerator SetBanner()
	{
		bool isGetBannerInfo = false;
		
		Debug.LogError("Set Banner");
		// Stores 0 before asking, so isShowBanner reads 0 until the reply arrives. The callback
		// then stores 1 for true or 0 for false, and once it has run the no-ad button is updated.
		PlayerPrefs.SetInt("isShowBanner", 0);
		PlayerPrefs.Save();
		
		int nShowBanner;
		SetBannerInfo(false, (_isShow) =>
		              {
			Debug.LogError("Set Banner Info");
			isGetBannerInfo = true;
			isShowBanner = _isShow;
			Debug.LogError("[ACK]_isShow:" + _isShow);
			PlayerPrefs.SetInt("isShowBanner", _isShow == true ? 1 : 0);
			PlayerPrefs.Save();
			
			nShowBanner = PlayerPrefs.GetInt("isShowBanner");
			Debug.LogError("[ACK]nShowBanner:" + nShowBanner);
		});
		
		while(!isGetBannerInfo)
		{
			yield return null;
		}
		
		
		if(CashManager.Instance != null)
		{
			CashManager.Instance.UpdateNoADButton();
		}
	}
}
