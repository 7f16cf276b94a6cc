/*
 * Extends LoginManager with cross-promotion rewards, root and hack-tool checks, HTTP helpers, a
 * bug-report mailer, leaderboards and achievements, and ad display. Cross-promotion is a two-step
 * flow. StartPromotion saves the promoted entry's index in PlayerPrefs and opens the store, and
 * CheckPromotionResult, run from OnApplicationPause on resume, grants the reward once that app is
 * installed. Server notices are built as byte packets and handed to Send, after their callback is
 * stored in a field. Coroutines poll flags set by asynchronous callbacks (SMTP send, ad result)
 * once per frame, with m_objLoading shown while they wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using VoxelBusters.NativePlugins;

public partial class LoginManager : MonoBehaviour
{
	/// <summary>
	/// Despite the name, nothing is random: it returns the first unclaimed promotion whose app is
	/// not installed, or null when none is left.
	/// </summary>
	public PromotionInfo RandomPromotion()
	{
		Debug.Log ("Random Promotion");

		// Keeps only entries not yet rewarded; isAvailible is set true once the reward has been
		// granted.
		List<PromotionInfo> _promotions = m_Promotions.FindAll (promotion => {return !promotion.isAvailible;});

		// Iterates over an array copy so that removing from _promotions inside the loop does not
		// break the enumeration.
		foreach(PromotionInfo _p in _promotions.ToArray())
		{
			// Promotions for apps already on the device are dropped, since the reward needs a
			// fresh install.
			if(CheckInstallApp (_p.PackageName))
				_promotions.Remove (_p);

			if(_promotions.Count <= 0)
			{
				break;
			}
		}

		if(_promotions != null && _promotions.Count > 0)
		{
			return _promotions[0];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// When nativePlugins is null this reports true. Every promotion then counts as installed, so
	/// RandomPromotion returns null and StartPromotion tries to launch instead of opening the
	/// store.
	/// </summary>
	public bool CheckInstallApp(string _package)
	{
		Debug.Log ("Check Installed App : " + _package);

		if(nativePlugins != null)
		{
			return nativePlugins.getInstalledPackage(_package);
		}

		return true;
	}

	public bool CheckCrossPromotion(PromotionInfo _info)
	{
		Debug.Log ("Check Cross Promotion : " + _info.Name);
		// True when the app is installed or the reward was already claimed. Either way the
		// promotion no longer needs to be offered.
		if (CheckInstallApp (_info.PackageName) || _info.isAvailible) { 
			return true;
		}

		return false;
	}

	public void StartPromotion(PromotionInfo _info)
	{
		Debug.Log ("Start Promotion : " + _info.Name);

		// An already rewarded promotion does nothing.
		if (!_info.isAvailible) {
			
			if(CheckInstallApp (_info.PackageName))
			{
				if (nativePlugins != null) {
					nativePlugins.LaunchPackage (_info.PackageName);
				}
				else {
					ShowErrorMessage("LAUNCH_ERROR", null, null);
				}
			}
			else
			{
				// Remembers which promotion sent the user to the store, so CheckPromotionResult
				// can match it by Index on the next resume.
				PlayerPrefs.SetInt ("Promotion", _info.Index);
				PlayerPrefs.Save ();

				// Uses the Android market URI scheme with the package name as id.
				Application.OpenURL (string.Format ("market://details?id={0}", _info.PackageName));
			}
		}
	}


	public void CheckPromotionResult()
	{
		Debug.Log ("Check Promotion Result");

		// No saved key means no promotion is pending.
		if (!PlayerPrefs.HasKey ("Promotion")) {
			return;
		}

		int _Index = PlayerPrefs.GetInt ("Promotion");
		Debug.Log ("Check Promotion Result -> " + _Index);

		// An index of -1 is treated as no pending promotion.
		if (_Index != -1) {
			
			PromotionInfo _info = m_Promotions.Find (promotion => {return promotion.Index == _Index;});
			if(_info != null && !_info.isAvailible)
			{
				// If the app is still not installed, the key stays in PlayerPrefs and the check
				// repeats on every later resume.
				if (CheckInstallApp (_info.PackageName)) {

					// The reward runs only when the message's first callback fires, so dismissing
					// through the other path grants nothing.
					ShowErrorMessage("CROSS_PROMOTION_REWARD", delegate {

						// Grants 2 of the game-diamond item locally before the server is told.
						AddItem(2, (int)DBConstKey.GAME_DIAMOND);
						// 연동보상 - 루비
						SetPromotionState(setRubyCount((ushort)CashManager.GameDiamond), delegate {
							// The entry is marked claimed and the saved key is removed only after
							// the server callback. Until then the reward can be offered again on a
							// later resume.
							_info.isAvailible = true;
							
							PlayerPrefs.DeleteKey ("Promotion");
							PlayerPrefs.Save ();
						});
						
						// Lets the main menu refresh its promotion button now that this promotion
						// is claimed.
						if(MainMenu.Instance != null)
						{
							MainMenu.Instance.CheckPromotionButton();
						}
					}, null);
				}
			}
		}
	}

	/// <summary>
	/// Sends a single ushort value to the server under the promotion-state protocol. _callback
	/// replaces whatever SetPromotionCallback held, so only the latest request's callback is kept.
	/// </summary>
	public void SetPromotionState(ushort _sRuby, ReceiveCallback _callback = null)
	{
		SetPromotionCallback = _callback;

		_PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
		// The header size counts only the payload, here the 2-byte ruby value.
		header.size = sizeof(ushort);
		header.protocol = (ushort)PROTOCOL_DEFINE.PROTOCOL_UPDATE_PROMOTION_STATE;
		
		// Buffer is payload plus 4 and 2 extra bytes. For this packet that is 2 + 4 + 2 = 8 bytes,
		// filled by the header size, protocol id and value written below.
		byte[] packet = new byte[header.size + sizeof(uint) + sizeof(UInt16)];
		
		MemoryStream memStream = new MemoryStream (packet, true);
		BinaryWriter binWriter = new BinaryWriter (memStream);
		binWriter.Write (header.size);
		binWriter.Write (header.protocol);
		binWriter.Write (_sRuby);
		
		Send (packet);
	}

	/// <summary>
	/// Clears the static instance before the scene reloads, so the LoginManager in scene 0 can
	/// register itself. This object is destroyed at once rather than at frame end.
	/// </summary>
	public void RestartGame()
	{
		instance = null;
		Application.LoadLevelAsync (0);

		DestroyImmediate (this.gameObject);
	}

	/// <summary>
	/// Sets _bError and swaps the loading indicator for the error panel. Both objects are optional.
	/// </summary>
	public void ShowError()
	{
		_bError = true;
		
		if (m_objLoading != null) {
			m_objLoading.SetActive (false);
		}
		if (m_objError != null) {
			m_objError.SetActive (true);
		}
	}

	/// <summary>
	/// Returns the WWW immediately while WaitForRequest finishes it in the background. Callers must
	/// poll isDone or read _result later.
	/// </summary>
	public WWW GET(string url) 
	{
		Debug.Log ("Get...");

		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));

		return www;
	}
	
	/// <summary>
	/// Each dictionary entry becomes one form field. An empty dictionary still sends a POST with an
	/// empty form.
	/// </summary>
	public WWW POST(string url, Dictionary<string, string> post) 
	{
		Debug.Log ("Post...");

		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string, string> post_arg in post)
			form.AddField(post_arg.Key, post_arg.Value);

		WWW www = new WWW(url, form);
		
		StartCoroutine(WaitForRequest(www));
		
		return www;
	}
	
	/// <summary>
	/// Waits for the request, then stores the response text or the error message in _result. Both a
	/// transport error and a body containing "Error" lead to ShowError.
	/// </summary>
	IEnumerator WaitForRequest(WWW www)
	{
		Debug.Log ("Wait for request...");

		yield return www;
		
		// check for errors
		if (www.error == null) {
			_result = www.text;
			Debug.Log ("WWW Ok!:" + _result);
			
			// A successful response counts as failed whenever its text contains "Error" anywhere,
			// case-sensitive.
			if( _result.Contains( "Error" ) ){
				ShowError();
			}

		} else {
			_result = www.error;
			Debug.Log ("WWW Error: "+ _result);	
			
			if (m_uiLoginInfo != null) {
				m_uiLoginInfo.text = "[ff0000]ERROR[-]";
			}

			ShowError();
		}
	}

	/// <summary>
	/// Returns true when the device is blocked. The session is closed and a message is shown whose
	/// both callbacks quit the game. Rooting is checked before hack tools, so a rooted device never
	/// reaches the hack-tool check. Nothing is checked when isPassRoot is set or nativePlugins is
	/// null.
	/// </summary>
	public bool CheckTools()
	{
		if(!isPassRoot && nativePlugins != null) {
			if(nativePlugins.RootingCheck()) {
				Close ();
				ShowErrorMessage("ROOT_USER", QuitGame, QuitGame);
				return true;
			}
			else if(nativePlugins.UseHackTools())
			{
				Close ();
				// The message gets the player id and the detected tool name as format arguments.
				ShowErrorMessage("HACK_USER", QuitGame, QuitGame, new string[] {m_strMyId, nativePlugins.GetHackToolName()});
				return true;
			}
		}
	
		return false;
	}

	/// <summary>
	/// Reports root and hack-tool status to the server as two shorts, 1 for detected and 0 for not.
	/// When isPassRoot is set, the previously stored isRootDevice and isHackApp values are sent
	/// without rechecking.
	/// </summary>
	public void CheckRootProtocol(ReceiveShortCallback callback = null)
	{
		if (!isPassRoot) {
			isRootDevice = nativePlugins.RootingCheck ();
			isHackApp = nativePlugins.UseHackTools ();
		}

		RootCheckCallback = callback;
		
		short _root = (short)(isRootDevice ? 1 : 0);
		short _hack = (short)(isHackApp ? 1 : 0);
		
		_PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
		header.size = sizeof(short) * 2;
		header.protocol = (ushort)PROTOCOL_DEFINE.PROTOCOL_CHECK_ROOT;
		
		// Payload is two shorts, 4 bytes, so the buffer is 4 + 4 + 2 = 10 bytes.
		byte[] packet = new byte[header.size + sizeof(uint) + sizeof(UInt16)];
		
		MemoryStream memStream = new MemoryStream (packet, true);
		BinaryWriter binWriter = new BinaryWriter (memStream);
		binWriter.Write (header.size);
		binWriter.Write (header.protocol);
		binWriter.Write (_root);
		binWriter.Write (_hack);

		Send (packet);
	}

	/// <summary>
	/// Unity calls this with true when the app goes to the background and false when it returns.
	/// The pause timestamp decides whether the session has expired.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		Debug.Log ("OnApplicationPause : " + pauseStatus);

		if(pauseStatus)
		{
			_pauseTime = System.DateTime.Now.Ticks;
		}
		else
		{
			// Clears any notification badge on every resume, logged in or not.
			ClearBadgeNumber();

			if(isLogin)
			{
				long _value = System.DateTime.Now.Ticks - _pauseTime;
				Debug.Log ("Session Time : " + _value / 1000000);

				// DateTime ticks are 100 ns, so dividing by 10,000,000 gives seconds, compared
				// with 3 × 60 × 60 = 10,800 seconds. For example, a 4-hour pause gives 14,400
				// seconds and revokes the session. _pauseTime of 0 means no pause was recorded.
				if(_pauseTime > 0 && _value/10000000 > (3 * 60 * 60))	// 3시간이상 인 경우
				{
					ShowErrorMessage("SESSION_REVOKE", null, null);
				}
				else
				{
					// Resets the timestamp so a later resume without a new pause is not measured
					// against this one.
					_pauseTime = 0;
					// Promotion rewards are only checked while no pause-button thread is active
					// and no purchase is in progress.
					if(isLogin && !PauseButton.g_bThread && !isPurchasing)
					{
						CheckPromotionResult();
					}
				}
			}
		}
	}

	private void OnApplicationQuit()
	{
		// The local database connection is closed here only when not logged in.
		if (!isLogin && DBManager != null) {
			DBManager.CloseSqlConnection ();
		}

		Close ();
	}

	/// <summary>
	/// In the editor no mail is sent and the callback gets 2. On devices SendMail is started by
	/// name, which lets it be stopped with StopCoroutine("SendMail").
	/// </summary>
	public void Question_QA_Log(ReceiveInt _callback)
	{
		if(!Application.isEditor)
		{
			StartCoroutine ("SendMail", _callback);
		}
		else
		{
			if(_callback != null)
			{
				_callback(2);
			}
		}
	}

	/// <summary>
	/// Mails the log file to the report address over SMTP with SSL. It first fetches the password
	/// from m_strReportPasswordURL and keeps the built-in value if that request fails. It waits on
	/// an async send and then reports the result code together with _reportCount.
	/// </summary>
	public IEnumerator SendMail( ReceiveInt _callback)
	{
		string _sender		= "reports@support.example";
		string _receiver	= "reports@support.example";
		string _password	= "SMTP_PASSWORD";
		string _smtpHost	= m_strReportSmtpHost;

		bool _isProcess	= false;
		int  _resultCode	= -1;

		WWW getPass = new WWW (m_strReportPasswordURL);
		yield return getPass;
		if(string.IsNullOrEmpty(getPass.error))
		{
			_password = getPass.text;
		}
		// Only a masked placeholder is logged, never the fetched password.
		Log.log ("Report Pass : ****", "L");
		
		//client에서 실행할 시 유저 정보 필요 userID/ m_strMyNickName
		string body = "ID : " + m_strMyId + "\nName : " + m_strMyNickName + "\nPlatform : Facebook" +
						"\nOS : " + Application.platform.ToString () + "\nVersion : " + m_strBuildVersion + "\nDevice : " + SystemInfo.deviceModel;
		
		MailMessage _message = new MailMessage(_sender, _receiver,
		                                      "Astrowings2: Legendary of Heroes - Bug Reports",
		                                      body);
		
		Attachment _attach = new Attachment (Log.FileName, "text/plain");
		if (_attach != null) {
			// Names the attachment with a timestamp, player id, platform label and build version,
			// for example 20240101_093000_id_Facebook_(1.0).txt.
			_attach.Name = string.Format("{0}_{1}_{2}_({3}).txt",
			                             DateTime.Now.ToString("yyyyMMdd_hhmmss"),
			                             m_strMyId, "Facebook", m_strBuildVersion);
			_message.Attachments.Add (_attach);
		}
		else {
			if(_callback != null)
			{
				_callback(-1);
			}

			yield break ;
		}

		// The 20,000 ms timeout bounds the async send, so SendCompleted fires with an error if the
		// server stalls.
		SmtpClient _smtp = new SmtpClient (_smtpHost, m_nReportSmtpPort);
		_smtp.Credentials = new NetworkCredential (_sender, _password);
		_smtp.EnableSsl = true;
		_smtp.Timeout = 20000;
		_smtp.UseDefaultCredentials = false;

		// Runs once when the async send ends. It maps the outcome to 0 for cancelled, -1 for error
		// and 1 for success, then sets the flag the polling loop waits on.
		SendCompletedEventHandler _handler = delegate(object sender, AsyncCompletedEventArgs e) {
			if(e.Cancelled)
			{
				_resultCode = 0;
			}
			else if(e.Error != null)
			{
				_resultCode = -1;
			}
			else
			{
				_resultCode = 1;
			}

			_isProcess = true;
		};
		
		_smtp.SendCompleted += _handler;

		if (m_objLoading != null) {
			m_objLoading.SetActive (true);
		}

		string userState = "bug report";
		_smtp.SendAsync (_message, userState);
		// Yields one frame at a time until the completion handler runs. The coroutine therefore
		// stays alive for the whole send.
		while (!_isProcess) {
			yield return null;
		}

		if (m_objLoading != null) {
			m_objLoading.SetActive (false);
		}

		// The handler is detached before disposal so this SmtpClient holds no reference to the
		// finished coroutine's locals.
		_smtp.SendCompleted -= _handler;

		_attach.Dispose ();
		_attach = null;

		_message.Dispose ();
		_message = null;
		
		// log save count
		PlayerPrefs.SetInt ("reportCount", _reportCount);
		PlayerPrefs.Save ();

		if(_callback != null)
		{
			_callback(_resultCode, _reportCount);
		}
	}

	#region =========== social platform ===========
	/// <summary>
	/// Opens the leaderboard when signed in. On Android it otherwise retries sign-in. On iOS, once
	/// a sign-in attempt has been made (isSocialLogin), it shows an error instead of retrying.
	/// Other platforms do nothing.
	/// </summary>
	public void SocialPlatform() 
	{	

		if (Application.platform == RuntimePlatform.Android) {
			if (Social.localUser.authenticated) {
				Social.ShowLeaderboardUI ();
			} else {
				SocialAuthenticate ();
			}
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if (Social.localUser.authenticated) {
				Social.ShowLeaderboardUI ();
			} else if(isSocialLogin) {
				ShowErrorMessage("GAMECENTER_LOGIN_ERR", null, null);
			} else {
				SocialAuthenticate ();
			}
		}
	}	
	
	/// <summary>
	/// Same flow as SocialPlatform, but opens the achievements screen.
	/// </summary>
	public void SocialPlatformA()
	{
		
		if (Application.platform == RuntimePlatform.Android) {
			if (Social.localUser.authenticated) {
				Social.ShowAchievementsUI ();
			} else {
				SocialAuthenticate ();
			}
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if (Social.localUser.authenticated) {
				Social.ShowAchievementsUI ();
			} else if(isSocialLogin) {
				ShowErrorMessage("GAMECENTER_LOGIN_ERR", null, null);
			} else {
				SocialAuthenticate ();
			}
		}
	}
	
	/// <summary>
	/// Signs the local user in through Unity's Social API. result runs after the attempt whether it
	/// succeeded or not, and in the editor it runs at once without any sign-in.
	/// </summary>
	public void SocialAuthenticate(Action result = null) {
		if(Application.isEditor)
		{
			if(result != null)
			{
				result();
			}
			
			return ;
		}

		// Set before the attempt. On iOS it stays true even after a failure, which is what makes
		// SocialPlatform show an error instead of retrying.
		isSocialLogin = true;

		Social.localUser.Authenticate (delegate(bool success) {
			if (success) {
				Debug.Log ("Authentication successful");
				string userInfo = "Username: " + Social.localUser.userName + 
					"\nUser ID: " + Social.localUser.id + 
						"\nIsUnderage: " + Social.localUser.underage;
				Debug.Log (userInfo);
			} else {
				// Only Android clears the flag on failure, so Android users can be prompted again.
				if (Application.platform == RuntimePlatform.Android) {
					isSocialLogin = false;
				}

				Debug.Log ("Authentication failed");
			}
			
			if (result != null) {
				result ();
			}
		});
	}

	/// <summary>
	/// Reports to the high-score leaderboard only when signed in. Android and iOS use different
	/// leaderboard ids, and only a successful report is logged.
	/// </summary>
	public void SetSocialScore(long score)
	{
		if (Social.localUser.authenticated) 
		{	
			if (Application.platform == RuntimePlatform.Android) {
				Social.ReportScore (score, "CgkI1d-28LwLEAIQCg", delegate (bool _success) {
					if (_success)
						Debug.Log (_success ? "Reported score successfully" : "Failed to report score");
				});
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Social.CreateLeaderboard ().id = "aw2lohleaderboardhigh1";
				Social.ReportScore (score, "aw2lohleaderboardhigh1", delegate (bool _success) {
					if (_success)
						Debug.Log (_success ? "Reported score successfully" : "Failed to report score");
				});
			}
		}
	}

	/// <summary>
	/// Same as SetSocialScore, but posts to the distance leaderboard ids.
	/// </summary>
	public void SetSocialDistance(long distance)
	{
		if (Social.localUser.authenticated) 
		{	
			if (Application.platform == RuntimePlatform.Android) {
				Social.ReportScore (distance, "CgkI1d-28LwLEAIQCw", delegate (bool _success) {
					if (_success)
						Debug.Log (_success ? "Reported score successfully" : "Failed to report score");
				});
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Social.CreateLeaderboard ().id = "aw2lohleaderboarddistance1";
				Social.ReportScore (distance, "aw2lohleaderboarddistance1", delegate (bool _success) {
					if (_success)
						Debug.Log (_success ? "Reported distance successfully" : "Failed to report distance");
				});
			}
		}
	}

	/// <summary>
	/// On Android with a signed-in user, unlocks the achievement at 100 percent and lets the
	/// platform call callback. Otherwise callback gets false at once. playCount is not used.
	/// </summary>
	public void SetPlayAchievement(int playCount, Action<bool> callback = null)
	{
		if (Application.platform == RuntimePlatform.Android) {
			string achieveId = "CgkI1d-28LwLEAIQEQ";
			if (Social.localUser.authenticated) {
				Social.ReportProgress (achieveId, 100.0, callback);
				return ;
			}
		}

		// Google Play 여러 번 체크 방지
		if(callback != null)
		{
			callback(false);
		}
	}

	/// <summary>
	/// Same pattern as SetPlayAchievement for a single fixed achievement id.
	/// </summary>
	public void SetTanAchievement(Action<bool> callback = null)
	{
		if (Application.platform == RuntimePlatform.Android) {
			string achieveId = "CgkI1d-28LwLEAIQCA";
			if (Social.localUser.authenticated) {
				Social.ReportProgress (achieveId, 100.0, callback);
				return ;
			}
		}

		// Google Play 여러 번 체크 방지
		if(callback != null)
		{
			callback(false);
		}
	}

	/// <summary>
	/// Picks the highest tier the level reaches. For example, level 25 matches the 20 tier, and
	/// level 4 matches none and gets callback(false).
	/// </summary>
	public void SetLevelAchievement(int Level, Action<bool> callback = null)
	{
		if (Application.platform == RuntimePlatform.Android) {
			string achieveId = string.Empty;
			if(Level >= 30)
			{
				achieveId = "CgkI1d-28LwLEAIQFQ";		// 30
			}
			else if(Level >= 20)
			{
				achieveId = "CgkI1d-28LwLEAIQFA";		// 20
			}
			else if(Level >= 10)
			{
				achieveId = "CgkI1d-28LwLEAIQEw";		// 10
			}
			else if(Level >= 5)
			{
				achieveId = "CgkI1d-28LwLEAIQEg";		// 5
			}
			
			// Below level 5 there is no achievement to report.
			if (achieveId != string.Empty && Social.localUser.authenticated) {
				Social.ReportProgress (achieveId, 100.0, callback);
				return ;
			}
		}

		// Google Play 여러 번 체크 방지
		if(callback != null)
		{
			callback(false);
		}
	}
	
	/// <summary>
	/// Tiers are checked from the top, so stage 12 reports the 10-stage achievement.
	/// </summary>
	public void SetStageAchievement(int stage, Action<bool> callback = null)
	{
		if (Application.platform == RuntimePlatform.Android) {
			string achieveId = string.Empty;
			if(stage >= 20)
			{
				achieveId = "CgkI1d-28LwLEAIQBw";			// 20
			}
			else if(stage >= 10)
			{
				achieveId = "CgkI1d-28LwLEAIQBg";			// 10
			}
			else if(stage >= 5)
			{
				achieveId = "CgkI1d-28LwLEAIQBQ";			// 5
			}
			else if(stage >= 1)
			{
				achieveId = "CgkI1d-28LwLEAIQBA";			// 1
			}
			
			if (Social.localUser.authenticated) {
				Social.ReportProgress (achieveId, 100.0, callback);
				return ;
			}
		}

		// Google Play 여러 번 체크 방지
		if(callback != null)
		{
			callback(false);
		}
	}
	
	/// <summary>
	/// Maps mission numbers 11 to 31 one-to-one onto achievement ids.
	/// </summary>
	public void SetMissionAchievement(int achieve, Action<bool> callback = null)
	{
		Debug.LogError ("tester:bossmission::" + achieve);
		if (Application.platform == RuntimePlatform.Android) {
			string achieveId = string.Empty;
			if(achieve == 11)
			{
				achieveId = "CgkI1d-28LwLEAIQGw";
			}
			else if(achieve == 12)
			{
				achieveId = "CgkI1d-28LwLEAIQHA";
			}
			else if(achieve == 13)
			{
				achieveId = "CgkI1d-28LwLEAIQHQ";
			}
			else if(achieve == 14)
			{
				achieveId = "CgkI1d-28LwLEAIQHg";
			}
			else if(achieve == 15)
			{
				achieveId = "CgkI1d-28LwLEAIQHw";
			}
			else if(achieve == 16)
			{
				achieveId = "CgkI1d-28LwLEAIQIA";
			}
			else if(achieve == 17)
			{
				achieveId = "CgkI1d-28LwLEAIQIQ";
			}
			else if(achieve == 18)
			{
				achieveId = "CgkI1d-28LwLEAIQIg";
			}
			else if(achieve == 19)
			{
				achieveId = "CgkI1d-28LwLEAIQIw";
			}
			else if(achieve == 20)
			{
				achieveId = "CgkI1d-28LwLEAIQJA";
			}
			else if(achieve == 21)
			{
				achieveId = "CgkI1d-28LwLEAIQJQ";
			}
			else if(achieve == 22)
			{
				achieveId = "CgkI1d-28LwLEAIQJg";
			}
			else if(achieve == 23)
			{
				achieveId = "CgkI1d-28LwLEAIQJw";
			}
			else if(achieve == 24)
			{
				achieveId = "CgkI1d-28LwLEAIQKA";
			}
			else if(achieve == 25)
			{
				achieveId = "CgkI1d-28LwLEAIQLQ";
				Debug.LogError ("tester:bossmission:terminator25:" + achieveId);
			}
			else if(achieve == 26)
			{
				achieveId = "CgkI1d-28LwLEAIQKQ";
				Debug.LogError ("tester:bossmission:terminator26:" + achieveId);
			}
			else if(achieve == 27)
			{
				achieveId = "CgkI1d-28LwLEAIQKg";
				Debug.LogError ("tester:bossmission:terminator27:" + achieveId);
			}
			else if(achieve == 28)
			{
				achieveId = "CgkI1d-28LwLEAIQKw";
				Debug.LogError ("tester:bossmission:terminator28:" + achieveId);
			}
			else if(achieve == 29)
			{
				achieveId = "CgkI1d-28LwLEAIQLA";
				Debug.LogError ("tester:bossmission:terminator29:" + achieveId);
			}
			else if(achieve == 30)
			{
				achieveId = "CgkI1d-28LwLEAIQLg";
			}
			else if(achieve == 31)
			{
				achieveId = "CgkI1d-28LwLEAIQLw";
			}
			
			if (Social.localUser.authenticated) {
				Social.ReportProgress (achieveId, 100.0, callback);
				return ;
			}
		}
		
		// Google Play 여러 번 체크 방지
		if(callback != null)
		{
			callback(false);
		}
	}
	#endregion
	
	/// <summary>
	/// Copies the signed-in Facebook user id into m_strMyId, which is later used in reports and
	/// hack-tool messages.
	/// </summary>
	public void set_Login()
	{
		m_strMyId = FacebookManager.Instance._userId;
	}

	/// <summary>
	/// Indices 0 to 3 are the normal card prices and 4 to 7 the advanced ones, each in the order
	/// random, body, wing, option. Any other index returns -1.
	/// </summary>
	public short GetCardPrice(int index)
	{
		if(index == 0)
		{
			return normalRandom;
		}
		else if(index == 1)
		{
			return normalBody;
		}
		else if(index == 2)
		{
			return normalWing;
		}
		else if(index == 3)
		{
			return normalOption;
		}
		else if(index == 4)
		{
			return advanceRandom;
		}
		else if(index == 5)
		{
			return advanceBody;
		}
		else if(index == 6)
		{
			return advanceWing;
		}	
		else if(index == 7)
		{
			return advanceOption;
		}
		
		// Error
		return -1;
	}

	public short GetADsReward()
	{
		return rewardValue;
	}

	/// <summary>
	/// True when getRubyCount for repeatTime returns a positive value.
	/// </summary>
	public bool IsShowRewardADs()
	{
		return getRubyCount((ushort)repeatTime) > 0;
	}
	
	public bool getLogin()
	{
		return isLogin;
	}

	/// <summary>
	/// Returns 4000 plus an ISO 3166-1 numeric country code chosen from the system language. For
	/// example, Korean gives 4000 + 410 = 4410. Languages without a mapping, and several listed
	/// ones, fall back to the US code, 4840.
	/// </summary>
	public ushort GetOSCode()
	{
		ushort osCode = 4000;
		switch(Application.systemLanguage)
		{
		case SystemLanguage.Afrikaans:	//SA남아프리카
			osCode += 710;
			break;
		case SystemLanguage.Arabic:		//아랍에미리트연합
			osCode += 784;
			break;
		case SystemLanguage.Basque:		//US미국
			osCode += 840;
			break;
		case SystemLanguage.Belarusian:	//BY벨라루스
			osCode += 112;
			break;
		case SystemLanguage.Bulgarian:	//BG불가리아
			osCode += 100;
			break;
		case SystemLanguage.Catalan:	//US미국
			osCode += 840;
			break;
		case SystemLanguage.Chinese:	//CN중국
			osCode += 156;
			break;
		case SystemLanguage.Czech:		//CZ체코
			osCode += 203;
			break;
		case SystemLanguage.Danish:		//DK덴마크
			osCode += 208;
			break;
		case SystemLanguage.Dutch:		//NL네덜란드
			osCode += 528;
			break;
		case SystemLanguage.English:	//US미국
			osCode += 840;
			break;
		case SystemLanguage.Estonian:	//EE에스토니아
			osCode += 233;
			break;
		case SystemLanguage.Faroese:	//FO페로제도
			osCode += 234;
			break;
		case SystemLanguage.Finnish:	//FI핀란드
			osCode += 246;
			break;
		case SystemLanguage.French:		//FR프랑스
			osCode += 250;
			break;
		case SystemLanguage.German:		//DE독일
			osCode += 276;
			break;
		case SystemLanguage.Greek:		//GR그리스
			osCode += 300;
			break;
		case SystemLanguage.Hebrew:		//US미국
			osCode += 840;
			break;
		case SystemLanguage.Hungarian:	//HU헝가리
			osCode += 348;
			break;
		case SystemLanguage.Icelandic:	//IS아이슬란드
			osCode += 352;
			break;
		case SystemLanguage.Indonesian:	//ID인도네시아
			osCode += 360;
			break;
		case SystemLanguage.Italian:	//IT이탈리아
			osCode += 380;
			break;
		case SystemLanguage.Japanese:	//JP일본
			osCode += 392;
			break;
		case SystemLanguage.Korean:		//KR한국
			osCode += 410;
			break;
		case SystemLanguage.Latvian:	//LV라트비아
			osCode += 428;
			break;
		case SystemLanguage.Lithuanian:	//LT리투아니아
			osCode += 440;
			break;
		case SystemLanguage.Norwegian:	//NO노르웨이
			osCode += 578;
			break;
		case SystemLanguage.Polish:		//PL폴란드
			osCode += 616;
			break;
		case SystemLanguage.Portuguese:	//PT포르투갈
			osCode += 620;
			break;
		case SystemLanguage.Romanian:	//RO루마니아
			osCode += 642;
			break;
		case SystemLanguage.Russian:	//RU러시아연방
			osCode += 643;
			break;
		case SystemLanguage.SerboCroatian:	//US미국
			osCode += 840;
			break;
		case SystemLanguage.Slovak:	//SK슬로바키아
			osCode += 703;
			break;
		case SystemLanguage.Slovenian:	//SI슬로베니아
			osCode += 705;
			break;
		case SystemLanguage.Spanish:	//ES스페인
			osCode += 724;
			break;
		case SystemLanguage.Swedish:	//SE스웨덴
			osCode += 752;
			break;
		case SystemLanguage.Thai:		//TH타이
			osCode += 764;
			break;
		case SystemLanguage.Turkish:	//TR터키
			osCode += 792;
			break;
		case SystemLanguage.Ukrainian:	//UA우크라이나
			osCode += 804;
			break;
		case SystemLanguage.Vietnamese:	//VN베트남
			osCode += 704;
			break;
		case SystemLanguage.ChineseSimplified:		//US미국
			osCode += 840;
			break;
		default:		//US미국
			osCode += 840;
			break;
		}
		
		return osCode;
	}

	/// <summary>
	/// Shows an ad of the given type through the AdManager singleton. Whenever the ad is skipped,
	/// hideCallback still runs so the caller's flow continues as if an ad had closed.
	/// </summary>
	public void ShowAD(int nType, Action hideCallback = null)
	{
		Debug.Log ("==google admob 광고 출력===================");

		if (nativePlugins != null) {
			// Skips ads on devices where checkMemory fails.
			if(!nativePlugins.checkMemory()) {
				// 퍼포먼스 저하 2G 폰에서는 컷
				if(hideCallback != null) {
					hideCallback();
				}
				
				return ;
			}
		}

		// 상시 광고를 띄워야 하는지 확인한다.
		if (nType == 0) {
			// Type 0 is only shown when isShowBanner is set and never in the editor. Other types
			// skip this check.
			if (!isShowBanner || Application.isEditor) {
				Debug.LogError ("==google admob 광고 출력을 막는다===================:isShowBanner:" + isShowBanner);
				if(hideCallback != null) {
					hideCallback();
				}
				 return ;
			}
		}
		
		AdManager.GetInstance ().ShowAD (nType, hideCallback);		
	}
	
	/// <summary>
	/// Creates a new AdManager GameObject on each call and shows its banner. HideBannerAD only
	/// reaches the most recently created one through adManager.
	/// </summary>
	public void ShowBannerAD()
	{
		if (nativePlugins != null) {
			if(!nativePlugins.checkMemory()) {
				return ;
			}
		}
		adManager = new GameObject ("AdManager").AddComponent<AdManager> ();
		
		if( adManager != null ){
			adManager.ShowBannerAD ();
		}
	}

	public void HideBannerAD()
	{
		if (adManager != null) {
			adManager.HideBannerAD ();		
		}
	}

	/// <summary>
	/// Initializes Unity Ads once per session, with the game id chosen by platform and by
	/// isIndoVersion. The second argument false turns test mode off.
	/// </summary>
	public void InitUnityAD()
	{
		if(!UnityEngine.Advertisements.Advertisement.isInitialized) {
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				if(isIndoVersion) {
					UnityEngine.Advertisements.Advertisement.Initialize("UNITY_ADS_GAME_ID_INDO", false);
				}
				else {
					UnityEngine.Advertisements.Advertisement.Initialize("UNITY_ADS_GAME_ID_IOS", false);
				}
			}
			else {
				if(isIndoVersion) {
					UnityEngine.Advertisements.Advertisement.Initialize("UNITY_ADS_GAME_ID_INDO", false);
				}
				else {
					UnityEngine.Advertisements.Advertisement.Initialize("UNITY_ADS_GAME_ID_ANDROID", false);
				}
			}
		}
	}
	
	/// <summary>
	/// Logs an analytics event outside the editor and starts the ad coroutine. The Indo version
	/// always uses the "rewardedVideo" placement and ignores zoneID.
	/// </summary>
	public void ShowADwithReward(string zoneID = "rewardedVideoZone", Action<int> callback = null)
	{
		if(!Application.isEditor)
			googleAnalytics.LogEvent ("AD", "UnityAd", "UnityAd", 50);
		if (isIndoVersion) {
			StartCoroutine (ShowUnityAD ("rewardedVideo", callback));
		} else {
			Debug.LogError("zoneID:" + zoneID);
			StartCoroutine (ShowUnityAD (zoneID, callback));
		}
	}

	/// <summary>
	/// Initializes the SDK if needed and checks the fixed placement for the current version. Just
	/// after a first initialization this usually returns false, because nothing is loaded yet.
	/// </summary>
	public bool IsReadyShowUnityAD()
	{
		if(!UnityEngine.Advertisements.Advertisement.isInitialized)
		{
			InitUnityAD();
		}
		if(isIndoVersion)
		{
			if(UnityEngine.Advertisements.Advertisement.IsReady ("rewardedVideo"))
			{
				return true;
			}
		}
		else
		{
			if(UnityEngine.Advertisements.Advertisement.IsReady ("rewardedVideoZone"))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Shows a Unity ad and passes (int)ShowResult to callback once the ad closes. In the editor
	/// the callback gets 2 at once, and when the placement is not ready it gets -1. The loading
	/// indicator stays up until one of these paths ends.
	/// </summary>
	public IEnumerator ShowUnityAD(string zoneID, Action<int> callback)
	{
		if(Application.isEditor)
		{
			Debug.LogError("Editor mode");
			if(callback != null)
			{
				callback(2);
			}
			yield break;
		}
		
		if(!UnityEngine.Advertisements.Advertisement.isInitialized)
		{
			InitUnityAD();
		}

		if (m_objLoading != null) {
			m_objLoading.SetActive (true);
		}

		if(UnityEngine.Advertisements.Advertisement.IsReady (zoneID))
		{
			int resultCode = -1;
			bool isResult = false;

			// pause = true pauses the game while the ad plays. The result callback only sets flags
			// that the loop below polls.
			UnityEngine.Advertisements.Advertisement.Show(zoneID, new UnityEngine.Advertisements.ShowOptions {
				pause = true,
				resultCallback = delegate(UnityEngine.Advertisements.ShowResult result) {
					resultCode = (int)result;
					isResult = true;
				}
			});

			while(!isResult)
			{
				yield return null;
			}

			if(callback != null)
			{
				callback(resultCode);
			}
		}
		else
		{
			Debug.LogError("Unity Ad is not Ready");

			if(callback != null)
			{
				callback(-1);
			}
		}

		if (m_objLoading != null) {
			m_objLoading.SetActive (false);
		}
	}

	/// <summary>
	/// Reads the free-ruby mode from getRubyCount for repeatType. 1 means a time-based gift and 2 a
	/// count-based gift.
	/// </summary>
	public short GetFreeRubyType
	{
		get
		{
			return (short)LoginManager.Instance.getRubyCount((ushort)this.repeatType);
		}
	}

	/// <summary>
	/// In mode 1 the gift is due once the saved "Free Ruby" time has passed. In mode 2 it is due
	/// while the saved "Free Ruby2" count is below the limit from getRubyCount for repeatCount. Any
	/// other mode returns false.
	/// </summary>
	public bool CheckFreeGift() 
	{
		bool isGift = false;
		if(GetFreeRubyType == 1) {
			if(string.IsNullOrEmpty(freeRubyTime))
			{
				// With no saved time this defaults to now, so a first-time check counts the gift
				// as available.
				freeRubyTime = PlayerPrefs.GetString ("Free Ruby", System.DateTime.Now.ToString());
			}

			isGift = System.DateTime.Parse (freeRubyTime) <= System.DateTime.Now;
		}
		else if(GetFreeRubyType == 2) {
			nFreeRubyCount = PlayerPrefs.GetInt ("Free Ruby2", 0);
			isGift = nFreeRubyCount < LoginManager.Instance.getRubyCount ((ushort)this.repeatCount);
		}

		return isGift;
	}
}
