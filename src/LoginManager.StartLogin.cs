/*
 * Runs the login sequence and clears per-account state before each login. SingleLogin and
 * AccountLogin set the login flags, hide the login buttons, call ResetData, then start the
 * StartLogin coroutine. StartLogin resolves the user id, loads friends for social logins, sends
 * the connect request built by ConnectDataSend, and waits on flags set elsewhere (isServerData,
 * isGetData). It then checks the root/hack result, loads server data and options, and loads the
 * home scene unless _bError is set. The notification helpers keep the opt-in in PlayerPrefs
 * "Notify" and post the device token over HTTP.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System.Linq;

public partial class LoginManager : MonoBehaviour
{
	/// <summary>
	/// Puts singletons and static counters back to a fresh-account state, so the next login starts
	/// from empty data. Each manager is touched only if its Instance exists. SingleLogin and
	/// AccountLogin call this before starting StartLogin, so the loaded data lands in cleared
	/// managers.
	/// </summary>
	public void ResetData()
	{
		isLocalUser = false;
		isLoadFriends = false;
		
		// Only an existing ack object is replaced with a new one; a null ack stays null.
		if( _connectACK != null ) {
			_connectACK = new _CONNECT_MULTIV_ACK();
		}
		
		if( m_InviteList != null ) {
			m_InviteList.Clear();
		}
		m_InviteList = null;
		
		RankList.isInit = false;
		if( FriendManager.Instance != null ) {
			FriendManager.Instance.m_listFriends.Clear();
			FriendManager.Instance.m_listNonFriends.Clear();
			FriendManager.Instance.m_listGameFriends.Clear();
			FriendManager.Instance.m_listRecomment.Clear();
			FriendManager.Instance.m_listTopRank.Clear();
			FriendManager.Instance.m_listRequested.Clear();
		}
		
		if( MissionManager.Instance != null ) {
			// Mission entries are kept, and only their complete and reward flags are cleared,
			// along with the day and week counters below.
			foreach( Mission data in MissionManager.Instance.m_listDaily ) {
				data._bGetReward = false;
				data._bComplete = false;
			}
			
			foreach( Mission data in MissionManager.Instance.m_listWeekly ) {
				data._bGetReward = false;
				data._bComplete = false;
			}
			
			foreach( Mission data in MissionManager.Instance.m_listTotal ) {
				data._bGetReward = false;
				data._bComplete = false;
			}
			
			MissionManager.Instance.m_nDayPlayCount = 0;
			MissionManager.Instance.m_nDaySendWing = 0;
			MissionManager.Instance.m_nDayVisitFriend = 0;
			
			MissionManager.Instance.m_nWeekPlayCount = 0;
			MissionManager.Instance.m_nWeekSendWing = 0;
			MissionManager.Instance.m_nWeekVisitFirend = 0;
			MissionManager.Instance.m_nWeekKillEnemy = 0;
			
			if( MissionManager.Instance._DailyManager != null ) {
				MissionManager.Instance._DailyManager.PlayCount = 0;
				MissionManager.Instance._DailyManager.SendWing = 0;
				MissionManager.Instance._DailyManager.GiftBox = 0;
				MissionManager.Instance._DailyManager.Distance = 0;
				MissionManager.Instance._DailyManager.Meteo = 0;
				MissionManager.Instance._DailyManager.Enemy = 0;
				MissionManager.Instance._DailyManager.Boss = 0;
				MissionManager.Instance._DailyManager.Enchant = 0;
				MissionManager.Instance._DailyManager.Combo = 0;
				MissionManager.Instance._DailyManager.Dice = 0;
			}
		}
		
		if( MyCharacterManager.Instance != null ) {
			MyCharacterManager.Instance.m_CharacterInfo = null;
			MyCharacterManager.Instance.m_nID = 0;
			
			// Play value reset
			MyCharacterManager.Instance.ResetValue();
			
			// Character level, exp reset
			for( int i = 0; i < MyCharacterManager.Instance.m_Characters.Length; i++ ) {
				// Every character goes back to level 1 with no exp and not purchased; the array
				// itself is not resized.
				MyCharacterManager.Instance.m_Characters[i]._level = 1;
				MyCharacterManager.Instance.m_Characters[i]._exp = 0;
				MyCharacterManager.Instance.m_Characters[i]._Purchase = false;
			}
			
			// Record Reset
			MyCharacterManager.Instance.m_recordInfo.Reset();
		}
		
		if( MapManager.Instance != null ) {
			// Every map is closed again and its boss, distance, score and total records are
			// zeroed.
			foreach( MapInfo data in MapManager.Instance.m_Maps ) {
				data._bBossClear = false;
				data._bOpen = false;
				data._nDistanceRecord = 0;
				data._nScoreRecord = 0;
				data._nTotalRecord = 0;
			}
		}
		
		if( DataManager.Instance != null ) {
			// Each equipment category object is kept, but its list of owned equipment is emptied.
			foreach( BaseEquipCategory _cate in DataManager.Instance.MyEquipInventory ) {
				_cate.Equipments.Clear();
			}
		}
		
		if( ItemManager.Instance != null ) {
			for( int i = 0; i < ItemManager.Instance.items.Length; i++ ) {
				ItemManager.Instance.items[i].value = 0;
			}
			ItemManager.Instance.SelectedItem.Clear();
		}
		
		if( GiftManager.Instance != null ) {
			GiftManager.Instance.MyGiftList.Clear();
		}
		
		// These are static counters, so they are zeroed without any instance check.
		CashManager.GameCoin = 0;
		CashManager.GameDiamond = 0;
		CashManager.GameEnchant = 0;
		CashManager.RandomCard = 0;
		CashManager.BodyCard = 0;
		CashManager.WingCard = 0;
		CashManager.OptionCard = 0;
		
		BonusManager.BonusCount = 0;
	}
	
	/// <summary>
	/// Counts login attempts in "isTryLoginFB". A counter of 0 or a missing key stores 1. If the
	/// buttons are shown again while the counter is still above zero, it shows
	/// SNS_LOGIN_TRY_FAILED. Confirming that message opens the social app's store page for the
	/// platform and deletes the key. SingleLogin and AccountLogin delete the key, so a finished
	/// login never triggers the message. For example, the first show stores 1, and a second show
	/// with no login in between shows the error. In test mode the counter is forced to 0.
	/// </summary>
	public void ShowLoginButton()
	{
		if( !isTest ) {
			int _nTryCounter = PlayerPrefs.GetInt( "isTryLoginFB", 0 );
			if( _nTryCounter > 0 ) {
				ShowErrorMessage( "SNS_LOGIN_TRY_FAILED", delegate() {
					Debug.LogError( "SNS_LOGIN_TRY_FAILED" );
					if( Application.platform == RuntimePlatform.IPhonePlayer ) {
						Application.OpenURL( "https://itunes.apple.com/app/facebook/id284882215?mt=8" );
					} else {
						Application.OpenURL( "https://play.google.com/store/apps/details?id=com.facebook.katana" );
					}
					PlayerPrefs.DeleteKey( "isTryLoginFB" );
					PlayerPrefs.Save();
				}, null, null );
			} else {
				PlayerPrefs.SetInt( "isTryLoginFB", ( _nTryCounter + 1 ) );
				PlayerPrefs.Save();
			}
		} else {
			PlayerPrefs.SetInt( "isTryLoginFB", 0 );
			PlayerPrefs.Save();
		}
		
		// Shows the buttons and hides the progress label; HideLoginButton does the reverse.
		if( objLoginButtons != null ) {
			objLoginButtons.SetActive( true );
		}
		
		if( m_uiLoginInfo != null ) {
			m_uiLoginInfo.gameObject.SetActive( false );
		}
	}
	
	public void HideLoginButton()
	{
		if( objLoginButtons != null ) {
			objLoginButtons.SetActive( false );
		}
		
		if( m_uiLoginInfo != null ) {
			m_uiLoginInfo.gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// Does nothing in the editor. A missing "Notify" key counts as enabled, and
	/// SetNotification(true) then writes 1 so the key exists from then on.
	/// </summary>
	public void InitNotification()
	{
		if( Application.isEditor ) {
			return;
		}
		
		if( PlayerPrefs.HasKey( "Notify" ) ) {
			if( PlayerPrefs.GetInt( "Notify" ) > 0 ) {
				SetNotification( true );
			} else {
				SetNotification( false );
			}
		} else {
			SetNotification( true );
		}
		
		ClearBadgeNumber();
	}
	
	/// <summary>
	/// Stores 1 for on and -1 for off. GetNotificationState checks for a value above zero. Both
	/// branches pass the flag and gcmSenderIDs to the native plugin when it exists.
	/// </summary>
	public void SetNotification( bool _isActive )
	{
		if( _isActive ) {
			PlayerPrefs.SetInt( "Notify", 1 );
			
			Debug.Log( "Register Notification" );
			
			if( nativePlugins != null ) {
				nativePlugins.SetNotification( _isActive, gcmSenderIDs );
			}
		} else {
			PlayerPrefs.SetInt( "Notify", -1 );
			
			Debug.Log( "Unregister Notification" );
			
			if( nativePlugins != null ) {
				nativePlugins.SetNotification( _isActive, gcmSenderIDs );
			}
		}
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A missing key reads as false here, although InitNotification treats a missing key as
	/// enabled.
	/// </summary>
	public bool GetNotificationState()
	{
		if( !PlayerPrefs.HasKey( "Notify" ) ) {
			return false;
		}
		
		if( PlayerPrefs.GetInt( "Notify" ) > 0 ) {
			return true;
		} else {
			return false;
		}
	}
	
	public void SetNotifyToken( string token )
	{
		// Null or empty tokens are ignored, so the previously stored token stays.
		if( !string.IsNullOrEmpty( token ) ) {
			tokenNotify = token;
		}
	}
	/// <summary>
	/// Posts m_strMyId and the token, with os_type 2 and recv_on 1, to the Indonesian URL or the
	/// default one. It polls each frame using realtimeSinceStartup, so timeScale does not affect
	/// the 5-second limit. On timeout the request is disposed and the coroutine ends without
	/// setting "RegistNotify".
	/// </summary>
	public IEnumerator RegisterDevice( string deviceToken )
	{
		if( string.IsNullOrEmpty( deviceToken ) )
			yield break;
		
		WWWForm form = new WWWForm();
		form.AddField( "phone", m_strMyId );
		form.AddField( "token", deviceToken );
		form.AddField( "os_type", "2" );
		form.AddField( "recv_on", "1" );
		
		string _url = string.Empty;
		if( isIndoVersion ) {
			_url = m_strNotifyIndoURL;
		} else {
			_url = m_strNotifyURL;
		}
		WWW _www = new WWW( _url, form );
		
		float _timeOut = 0;
		float _realTime = Time.realtimeSinceStartup;
		
		while( _www.isDone == false )
		{
			_timeOut = Time.realtimeSinceStartup - _realTime;
			
			Debug.Log( "Notification Resister Time Count : " + _timeOut );
			
			if( _timeOut >= 5.0f ) {
				_www.Dispose();
				
				yield break;
			}
			
			yield return null;
		}
		
		if( _www.isDone ) {
			if( string.IsNullOrEmpty( _www.error ) ) {
				MyDebug( "Result : " + _www.text );
				
				// "RegistNotify" is set to 1 only when the request finished without an error
				// string.
				PlayerPrefs.SetInt( "RegistNotify", 1 );
				PlayerPrefs.Save();
			} else {
				MyDebug( _www.error );
			}
		}
		_www.Dispose();
		
		yield return null;
	}
	
	/// <summary>
	/// Steps through login with a 0.5 s pause between stages. m_strLoginMessage entries 0 to 4 act
	/// as progress texts, and "[SNS]" in each is replaced with the localized SNS name.
	/// </summary>
	public IEnumerator StartLogin()
	{
		yield return new WaitForSeconds( 0.5f );
		
		Debug.LogError( "StartLogin==========" );
		
		// Temp login info msg
		if( m_uiLoginInfo != null ) {
			if( FB.IsLoggedIn ) {
				m_uiLoginInfo.text = Localization.instance.Get( m_strLoginMessage[0] ).Replace( "[SNS]", Localization.instance.Get( Instance.GetSNS ) );
			} else {
				m_uiLoginInfo.text = Localization.instance.Get( m_strLocalLoginMsg );
			}
		}
		
		// SingleLogin and AccountLogin set isLogin before they start this coroutine, so the wait
		// normally passes at once.
		while( !isLogin ) {
			yield return null;
		}
		
		// On a device, a social login clears m_strMyId (unless in test mode) so that GetLocalUser
		// fills it. A guest without an account gets GetMyUID and the nickname "GamePlayer". An
		// account login keeps the id and nickname set by AccountLogin. The editor path does the
		// same but never clears the id first.
		if( !Application.isEditor ) {
			if( !isSingle ) {
				if( !isTest ) {
					m_strMyId = string.Empty;
				}
				
				Debug.LogError( "call:GetLocalUser" );
				yield return StartCoroutine( "GetLocalUser" );
			}
			else {
				if( !isAccount ) {
					if( !isTest ) {
						m_strMyId = string.Empty;
					}
					m_strMyId = GetMyUID();
					
					m_strMyNickName = "GamePlayer";
					m_strMyProfileURL = string.Empty;
				}
				else {
					m_strMyProfileURL = string.Empty;
				}
			}
			Debug.LogError( "MyID : " + m_strMyId );
		}
		else {
			if( !isSingle ) {
				yield return StartCoroutine( "GetLocalUser" );
			}
			else {
				if( !isAccount ) {
					m_strMyId = GetMyUID();
					
					m_strMyProfileURL = string.Empty;
					
					m_strMyNickName = "GamePlayer";
				}
				else {
					m_strMyProfileURL = string.Empty;
				}
			}
			Debug.LogError( "MyID : " + m_strMyId );
		}
		
		yield return new WaitForSeconds( 0.5f );
		
		// Friend info is fetched only for social logins, before ConnectDataSend reads the friend
		// list.
		if( !isSingle ) {
			if( m_uiLoginInfo != null ) {
				m_uiLoginInfo.text = Localization.instance.Get( m_strLoginMessage[2] ).Replace( "[SNS]", Localization.instance.Get( Instance.GetSNS ) );
			}
			yield return StartCoroutine( "GetFriendsInfo" );
			
			yield return new WaitForSeconds( 0.5f );
		}
		
		if( m_uiLoginInfo != null ) {
			m_uiLoginInfo.text = Localization.instance.Get( m_strLoginMessage[1] ).Replace( "[SNS]", Localization.instance.Get( Instance.GetSNS ) );
		}
		
		// ConnectDataSend reads m_strMyId and the app friend list, so it must come after the id
		// and friends are resolved.
		ConnectDataSend();
		
		// These flags are set outside this file, and neither loop has a timeout.
		while( !isServerData ) {
			yield return null;
		}
		while( !isGetData ) {
			yield return null;
		}
		
		
		bool checkRoot = false;
		bool errorRoot = false;
		
		// If resultCode is 1 or 3 and isRootDevice is set, it shows ROOT_USER. If resultCode is 2
		// or 3 and isHackApp is set, it shows HACK_USER. Both messages lead to QuitGame, and both
		// paths return without setting checkRoot, so the wait below keeps holding. For example,
		// code 3 with only isHackApp set shows HACK_USER. Codes of 0 or less always continue.
		CheckRootProtocol( delegate(short resultCode) {
			if( resultCode > 0 ) {
				if( isRootDevice ) {
					if( ( resultCode == 1 ) || ( resultCode == 3 ) ) {
						ShowErrorMessage( "ROOT_USER", QuitGame, QuitGame, null );
						return;
					}
				}
				
				if( isHackApp ) {
					if( ( resultCode == 2 ) || ( resultCode == 3 ) ) {
						ShowErrorMessage( "HACK_USER", QuitGame, QuitGame,
							m_strMyId, nativePlugins.GetHackToolName() );
						return;
					}
				}
			}
			
			checkRoot = true;
		});
		
		while( !checkRoot && !errorRoot ) {
			yield return null;
		}
		
		if( errorRoot ) {
			yield break;
		}
		
		yield return new WaitForSeconds( 0.5f );
		
		if( m_uiLoginInfo != null ) {
			m_uiLoginInfo.text = Localization.instance.Get( m_strLoginMessage[3] ).Replace( "[SNS]", Localization.instance.Get( Instance.GetSNS ) );
		}
		
		yield return StartCoroutine( "LoadServerData" );
		
		// Waits on isGetData again so that LoadServerData's results are in place before options
		// are read.
		while( !isGetData ) {
			yield return null;
		}
		
		yield return new WaitForSeconds( 0.5f );
		
		if( m_uiLoginInfo != null ) {
			m_uiLoginInfo.text = Localization.instance.Get( m_strLoginMessage[4] ).Replace( "[SNS]", Localization.instance.Get( Instance.GetSNS ) );
		}
		
		yield return new WaitForSeconds( 0.5f );
		
		bool isGetOption = false;
		// The callback's flag is not used; only the completion of the call gates the next step.
		GetOptionSetting( delegate (bool _flag) {
			if( _flag ) {
			}
			isGetOption = true;
		});
		while( !isGetOption ) {
			yield return null;
		}
		
		if( !Application.isEditor ) {
			Debug.LogError( "startLogin" );
			// In-app purchase setup runs only outside the editor.
			yield return StartCoroutine( "InitInApp" );
		}
		
		// _bError is set elsewhere. On success, unused memory and assets are freed before
		// "Scene_home" loads; otherwise the label shows a red ERROR and the scene stays.
		if( !_bError ) {
			GC.Collect();
			Resources.UnloadUnusedAssets();
			Application.LoadLevel( "Scene_home" );
		} else {
			Debug.Log( "isError : " + _bError );
			if( m_uiLoginInfo != null ) {
				m_uiLoginInfo.text = "[ff0000]ERROR[-]";
			}
		}
	}
	
	/// <summary>
	/// Compares the app friend list with the stored list from LoadFriendList and picks a protocol
	/// code. The codes are 1440 (no app friends), 1442 (adds only), 1444 (removals only), 1446 (no
	/// change) and 1448 (both). Ids are joined with ';' and additions are capped at 295.
	/// </summary>
	public void ConnectDataSend()
	{
		_CONNECT_MULTIV_REQ req = new _CONNECT_MULTIV_REQ();
		req._header = new _PROTOCOL_HEADER();
		
		req.m_sOS = GetOSCode();
		Debug.Log( "OS : " + req.m_sOS );
		
		if( !isTest ) {
			// Test mode sends the fixed version 30000 instead of m_sVersion.
			req.m_sVersion = m_sVersion;
		} else {
			req.m_sVersion = 30000;
		}
		req.m_sCurLogNum = 0;
		req.m_sCurEventNum = 0;
		
		req.m_strMyID = m_strMyId;

		req.m_strFriendList = string.Empty;
		
		int _AppFriendCount = 0;
		int _AddCount = 0;
		string _AddFriends = string.Empty;
		int _RemoveCount = 0;
		string _RemoveFriends = string.Empty;
		
		List<string> _strDBlist = LoadFriendList();
		_AppFriendCount = FacebookManager.Instance.appFriends.Count;
		
		if( FacebookManager.Instance.appFriends.Count < 1 ) {
			req._header.protocol = 1440;
			req.m_sFriendContentSize = 0;
			MyDebug( "Protocol : " + req._header.protocol + ", No Friend" );
		} else {
			if( _strDBlist != null ) {
				
				// Additions are gathered only when the stored list has fewer than 295 ids, and
				// they stop once stored plus added reaches 295. For example, 290 stored ids allow
				// at most 5 new ones.
				if( _strDBlist.Count < 295 ) {
					foreach( var item in FacebookManager.Instance.appFriends ) {
						FacebookManager.Friend _friend = item as FacebookManager.Friend;
						// 내 자신인 경우
						if( _friend.uID.Contains(m_strMyId) || string.IsNullOrEmpty( _friend.uID ) ) {
							continue;
						}
						
						// DB List에 해당 ID가 없는 경우
						if( _strDBlist.Find( a => ( a.Trim( '\0' ) ).Contains( _friend.uID ) ) == null ) {
							_AddCount++;
							_AddFriends += _friend.uID + ";";
							
							if( ( _strDBlist.Count + _AddCount ) >= 295 ) {
								break;
							}
							
							if( _AddCount >= 295 ) {
								break;
							}
						}
					}
				}
				
				// Android에서 Db Size가 300이 넘는 문제로 Remove Code Activate
				foreach( var id in _strDBlist ) {
					// Every stored id other than the user's own that no app friend's uID matches
					// is queued for removal, with no cap.
					string _id = id as string;
					
					if( _id.Contains( m_strMyId ) ) {
						continue;
					}
					
					if( FacebookManager.Instance.appFriends.Find( a => ( _id.Contains( a.uID ) ) ) == null ) {
						_RemoveCount++;
						_RemoveFriends += _id + ";";
					}
				}
			} else {
				// With no stored list, every friend up to 295 is added, and the empty list makes
				// the add-only branch below pass its count check.
				_strDBlist = new List<string>();
				
				foreach( var item in FacebookManager.Instance.appFriends ) {
					FacebookManager.Friend _friend = item as FacebookManager.Friend;
					if( _friend.userid.Contains( m_strMyId ) || string.IsNullOrEmpty( _friend.uID ) ) {
						continue;
					}
					_AddCount++;
					_AddFriends += _friend.uID + ";";
					
					if( _AddCount >= 295 ) {
						break;
					}
				}
			}
			
			// Drops the trailing ';'; for example "111;222;" becomes "111;222".
			if( ( _AddCount > 0 ) && ( _RemoveCount > 0 ) ) {
				_AddFriends = _AddFriends.Remove( _AddFriends.Length - 1, 1 );
				
				req._header.protocol = 1448;
				// The length fields are ushort, so each joined list must stay under 65536 UTF-8
				// bytes.
				req.m_sFriendContentSize = (ushort)System.Text.Encoding.UTF8.GetByteCount( _AddFriends );
				req.m_strFriendList = _AddFriends;
				
				_RemoveFriends = _RemoveFriends.Remove( _RemoveFriends.Length - 1, 1 );
				req.m_sFriendContentSize2 = (ushort)System.Text.Encoding.UTF8.GetByteCount( _RemoveFriends );
				req.m_strFriendList2 = _RemoveFriends;
				
				MyDebug( "Protocol : " + req._header.protocol
					+ ", Added Count : " + req.m_sFriendContentSize
					+ ", Added Friends : " + req.m_strFriendList
					+ ", Removed Count : " + req.m_sFriendContentSize2
					+ ", Removed Friends : " + req.m_strFriendList2 );
			} else if( ( _AddCount > 0 ) && ( _strDBlist.Count < 295 ) ) {
				_AddFriends = _AddFriends.Remove( _AddFriends.Length - 1, 1 );
				
				req._header.protocol = 1442;
				req.m_sFriendContentSize = (ushort)System.Text.Encoding.UTF8.GetByteCount( _AddFriends );
				req.m_strFriendList = _AddFriends;
				
				MyDebug( "Protocol : " + req._header.protocol + ", Added Count : " + req.m_sFriendContentSize + ", Added Friends : " + req.m_strFriendList );
			} else if( _RemoveCount > 0 ) {
				_RemoveFriends = _RemoveFriends.Remove( _RemoveFriends.Length - 1, 1 );
				
				req._header.protocol = 1444;
				req.m_sFriendContentSize = (ushort)System.Text.Encoding.UTF8.GetByteCount( _RemoveFriends );
				req.m_strFriendList = _RemoveFriends;
				
				Log.log( string.Format( "Remove Friends List : {0}, Data Size : {1}", req.m_strFriendList, req.m_sFriendContentSize ), "L" );
				
				MyDebug( "Protocol : " + req._header.protocol + ", Removed Count : " + req.m_sFriendContentSize + ", Removed Friends : " + req.m_strFriendList );
			} else if( _AppFriendCount == 0 ) {
				req._header.protocol = 1440;
				req.m_sFriendContentSize = 0;
			} else {
				// Friends exist but nothing was added or removed, so no list is sent.
				req._header.protocol = 1446;
				req.m_sFriendContentSize = 0;
				
				MyDebug( "Protocol : " + req._header.protocol + ", No Added & No Removed" );
			}
		}
		
		// Size is 8 plus USER_ID_SIZE plus a 2-byte length plus the list's bytes. Adding "111;222"
		// (7 bytes) gives 17 + USER_ID_SIZE. With 1448, another 2 plus the removal list's bytes
		// is added.
		if( req._header.protocol == 1448 ) {
			req._header.size = (uint)( 8 + USER_ID_SIZE + 2 + req.m_sFriendContentSize + 2 + req.m_sFriendContentSize2 );
		} else {
			req._header.size = (uint)( 8 + USER_ID_SIZE + 2 + req.m_sFriendContentSize );
		}
		
		// The size is set after the protocol is chosen because 1448 adds the second length and
		// list.
		SendConnectReq( req );
	}
	
	/// <summary>
	/// Marks the session as single (guest) and continues through SingleLogin.
	/// </summary>
	public void GuestLogin()
	{
		googleAnalytics.LogEvent( "Login", "Login", "Single", 3 );
		
		isSingle = true;
		
		if( !PlayerPrefs.HasKey( "MyUID" ) ) {
			SingleLogin();
		} else {
			SingleLogin();
		}
	}
	
	/// <summary>
	/// Sets isLogin so that StartLogin's wait passes, and deletes the attempt counter so
	/// ShowLoginButton won't show the failure message. It also records agreement, then calls
	/// ResetData before starting StartLogin so the old account's data is cleared first.
	/// </summary>
	public void SingleLogin()
	{
		googleAnalytics.LogEvent( "Login", "Login", "Facebook", 1 );
		
		isLogin = true;
		if( !isLogin ) {
			if( ( PlayerPrefs.HasKey( "AgreeFirst" ) && PlayerPrefs.HasKey( "AgreeSecond" ) ) ) {
				PlayerPrefs.DeleteKey( "AgreeFirst" );
				PlayerPrefs.DeleteKey( "AgreeSecond" );
				PlayerPrefs.Save();
			}
		}
		HideLoginButton();
		if( PlayerPrefs.HasKey( "isTryLoginFB" ) ) {
			PlayerPrefs.DeleteKey( "isTryLoginFB" );
			PlayerPrefs.Save();
		}
		PlayerPrefs.SetString( "MyAgree", "Complete" );
		PlayerPrefs.Save();
		
		ResetData();
		
		StartCoroutine( "StartLogin" );
	}
	
	/// <summary>
	/// Like SingleLogin, but isAccount makes StartLogin keep the given id and nickname. The
	/// nickname is stored under "ac " plus the id, so id "abc" uses the key "ac abc".
	/// </summary>
	public void AccountLogin( string id, string nickName )
	{
		googleAnalytics.LogEvent( "Login", "Login", "Account", 2 );
		
		isLogin = true;
		isSingle = true;
		isAccount = true;
		
		m_strMyId = id;
		m_strMyNickName = nickName;
		
		
		if( !isLogin ) {
			if( ( PlayerPrefs.HasKey( "AgreeFirst" ) && PlayerPrefs.HasKey( "AgreeSecond" ) ) ) {
				PlayerPrefs.DeleteKey( "AgreeFirst" );
				PlayerPrefs.DeleteKey( "AgreeSecond" );
				PlayerPrefs.Save();
			}
		}
		HideLoginButton();
		if( PlayerPrefs.HasKey( "isTryLoginFB" ) ) {
			PlayerPrefs.DeleteKey( "isTryLoginFB" );
			PlayerPrefs.Save();
		}
		PlayerPrefs.SetString( "MyAgree", "Complete" );
		PlayerPrefs.Save();
		
		PlayerPrefs.SetString( "ac " + id, nickName );
		PlayerPrefs.Save();
		
		ResetData();
		
		StartCoroutine( "StartLogin" );
	}
	
	public bool CheckGuest()
	{
		// A guest counts as existing when LocalDB.db is in persistentDataPath.
		string _databasePath = string.Format("{0}/{1}", Application.persistentDataPath, "LocalDB.db" );
		
		if( System.IO.File.Exists( _databasePath ) ) {
			return true;
		} else {
			return false;
		}
	}
	
	public void DeleteGuest()
	{
		// Deletes the local database only if it exists; otherwise nothing happens.
		string _databasePath = string.Format("{0}/{1}", Application.persistentDataPath, "LocalDB.db" );
		
		if( System.IO.File.Exists( _databasePath ) ) {
			System.IO.File.Delete( _databasePath );
		}
	}
}
