/*
 * Cash shop popup that owns the shared rewarded-ad cooldown for the card buttons in slots 5 to 8.
 * OnEnable reads each card's CardAdOn flag from PlayerPrefs and pushes the lock state through
 * CardButton.DrawCardAdMode. If any card is locked and "checkTime" is still within TargetTime, it
 * runs ADSTimer. CardButton calls StartAdCheck after an ad reward to set the flag and start or
 * join the countdown. ADSTimer writes the remaining time to all four labels each second, and at
 * zero it clears every flag and the stamp and unlocks the cards.
 */
using UnityEngine;
using System.Collections;
using System;

public class CashPopup : MonoBehaviour 
{
	public eItemCode _Code;

	// 창
	public GameObject m_objRootWindow;
	public UIPanel m_uiDragPanel;
	public GameObject uiPackageButton;
	public GameObject uiNoADButton;
	public GameObject ui20RubyButton;
	public GameObject uiCardButton5;
	public GameObject uiCardButton6;
	public GameObject uiCardButton7;
	public GameObject uiCardButton8;

	/// <summary>
	/// Static so CardButton can raise it during a purchase; while true, Update does not close the
	/// popup on Escape. Reset on every OnEnable.
	/// </summary>
	public static bool isPurchasing = false;

	/// <summary>
	/// Cached copies of the CardAdOn keys, refreshed by getCurrentCard_AdOn.
	/// </summary>
	private bool AdsTimerOn5 = false;
	private bool AdsTimerOn6 = false;
	private bool AdsTimerOn7 = false;
	private bool AdsTimerOn8 = false;
	private DateTime nowTime ; 
	private DateTime startTime; 
	private TimeSpan compareTime; 
	/// <summary>
	/// Cooldown in seconds; a fresh window starts the label at "03:00:00".
	/// </summary>
	private int TargetTime = 10800;
	
	private string _startTime;
	/// <summary>
	/// Cleared in OnDisable so a countdown ended by hiding leaves the flags and stamp for the next
	/// OnEnable.
	/// </summary>
	private bool m_bIsShowUI = true;

	/// <summary>
	/// True for ADSTimer's lifetime so StartAdCheck joins a running countdown instead of starting
	/// another.
	/// </summary>
	private bool m_bIsTimerRunning = false;

	void OnEnable()
	{
		isPurchasing = false;
		MyAndroidBackKey.isInactive = true;
		m_bIsShowUI = true;
		
		Debug.LogError("OnEnable");

		CheckCardStatus ();
	}

	/// <summary>
	/// First draws each card from its own flag. Then, if any is locked: no stamp unlocks all, a
	/// live stamp starts the countdown, and an expired stamp unlocks all and deletes the stamp.
	/// Example: a stamp 4000 s old gives 4000 ≤ 10800, so the countdown shows 6800 s as 01:53:20.
	/// </summary>
	void CheckCardStatus() {
		Debug.LogError ("StartCardCheck");
		getCurrentCard_AdOn (5);
		getCurrentCard_AdOn (6);
		getCurrentCard_AdOn (7);
		getCurrentCard_AdOn (8);

		if (AdsTimerOn5 == false) {
			uiCardButton5.GetComponent<CardButton>().DrawCardAdMode(true);
		} else {
			uiCardButton5.GetComponent<CardButton>().DrawCardAdMode(false);
		}

		if (AdsTimerOn6 == false) {
			uiCardButton6.GetComponent<CardButton>().DrawCardAdMode(true);
		} else {
			uiCardButton6.GetComponent<CardButton>().DrawCardAdMode(false);
		}

		if (AdsTimerOn7 == false) {
			uiCardButton7.GetComponent<CardButton>().DrawCardAdMode(true);
		} else {
			uiCardButton7.GetComponent<CardButton>().DrawCardAdMode(false);
		}

		if (AdsTimerOn8 == false) {
			uiCardButton8.GetComponent<CardButton>().DrawCardAdMode(true);
		} else {
			uiCardButton8.GetComponent<CardButton>().DrawCardAdMode(false);
		}

		if (AdsTimerOn5 == false && AdsTimerOn6 == false && AdsTimerOn7 == false && AdsTimerOn8 == false) {
			return;
		}
		
		if (PlayerPrefs.HasKey("checkTime") == false) { 
			// DrawCardAdMode(true) also deletes each card's CardAdOn key, so the stored flags are
			// cleared here too.
			uiCardButton5.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton6.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton7.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton8.GetComponent<CardButton>().DrawCardAdMode(true);
			return;
		}
			
		_startTime = PlayerPrefs.GetString("checkTime"); 
		startTime = DateTime.Parse(_startTime); 
		nowTime = DateTime.Now; 
		compareTime = nowTime - startTime; 
		
		Debug.Log(compareTime.TotalSeconds); 
		
		if (TargetTime >= compareTime.TotalSeconds) 
		{ 
			StopCoroutine(ADSTimer()); 
			StartCoroutine(ADSTimer()); 
			Debug.LogError("광고타이머작동"); 
		} else {
			uiCardButton5.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton6.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton7.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton8.GetComponent<CardButton>().DrawCardAdMode(true);

			Debug.LogError("time is up. button enable");
			PlayerPrefs.DeleteKey("checkTime"); 
			PlayerPrefs.Save(); 
		}
	}

	void OnDisable()
	{
		MyAndroidBackKey.isInactive = false;
		m_bIsShowUI = false;
		StopCoroutine(ADSTimer());

		// Re-reads the flags so the cached values match storage while the popup is hidden.
		getCurrentCard_AdOn (5);
		getCurrentCard_AdOn (6);
		getCurrentCard_AdOn (7);
		getCurrentCard_AdOn (8);
		
		Debug.LogError ("On Disable: stop check");
	}

    void Update()
    {
        // Re-asserted every frame while active in case something else cleared it.
        if (MyAndroidBackKey.isInactive == false && gameObject.activeSelf)
        {
            MyAndroidBackKey.isInactive = true;
        }

	    if( isPurchasing == false && Input.GetKeyDown(KeyCode.Escape))
        {
            CloseButton();
        }
    }

	void Start()
	{
		// 로그인 후에는 항상 패키지 보여준다.
		if( LoginManager.isLogin && MainMenu.Instance != null )
		{
			uiPackageButton.SetActive(true);
			Debug.Log( "uiPackageButton Active" );
		}
		else
		{
			uiPackageButton.SetActive(false);
			Debug.Log( "uiPackageButton DeActive" );
		}
		
		uiNoADButton.SetActive(true);
		ui20RubyButton.SetActive(false);
	}
	
	public void CloseButton()
	{
		if( m_objRootWindow != null )
		{
			Destroy( m_objRootWindow );
		}
	}

	/// <summary>
	/// Moving the panel by the amount and its clip by the opposite amount scrolls the content while
	/// the visible area stays put. Example: 200 puts the panel at x 200 and the clip center at
	/// -200.
	/// </summary>
	public void MovePanel(float _amount)
	{
		if( m_uiDragPanel != null )
		{
			Vector3 clipCenter = m_uiDragPanel.transform.localPosition;
			Vector4 clipRange = m_uiDragPanel.clipRange;
			
			clipCenter.x = _amount;
			clipRange.x = -_amount;
			m_uiDragPanel.transform.localPosition = clipCenter;
			m_uiDragPanel.clipRange = clipRange;
		}
	}
	
	public void ShowPackage()
	{
		// 여기서 패키지 샵이 나오도록 처리.
		if( MainMenu.Instance != null )
		{
			// The popup closes before the package shop opens.
			CloseButton();
			MainMenu.Instance.PackageButton();
		}
	}

	//광고 제거 관련 버튼 업데이트를 위해 사용
	public void UpdateNoADButton() {
		if (uiNoADButton != null) {
			Debug.LogError("CashPopup:NoAD Button Update");
			uiNoADButton.GetComponent<DiaButton> ().ButtonUpdate ();
		}
	}

	/// <summary>
	/// An expired stamp is deleted and recreated so a new window starts now. A live stamp is
	/// joined, so a card watched 2000 s into another card's window shares the remaining 8800 s.
	/// </summary>
	public void StartAdCheck(int nNum) {
		SetCardAd (nNum, true);

		if (PlayerPrefs.HasKey ("checkTime") == true) {
			_startTime = PlayerPrefs.GetString ("checkTime"); 
			startTime = DateTime.Parse (_startTime);
			nowTime = DateTime.Now;
			compareTime = nowTime - startTime; 
			
			Debug.Log (compareTime.TotalSeconds); 
			
			if (TargetTime >= compareTime.TotalSeconds) { 
				if (m_bIsTimerRunning == true) {
					Debug.LogError ("already timer is going on:"+nNum);
				} else {
					Debug.LogError ("광고타이머작동:"+nNum); 
					StopCoroutine (ADSTimer ()); 
					StartCoroutine (ADSTimer ()); 
				}
			} else {
				Debug.LogError("before time is up. couning restart");
				PlayerPrefs.DeleteKey("checkTime");
				saveCurrentTime();
				Debug.LogError ("StartAdCheck:nokey:"+"광고타이머작동:"+nNum); 
				StopCoroutine (ADSTimer ()); 
				StartCoroutine (ADSTimer ()); 
			}
		}else {
			saveCurrentTime();
			Debug.LogError ("StartAdCheck:nokey:"+"광고타이머작동:"+nNum); 
			StopCoroutine (ADSTimer ()); 
			StartCoroutine (ADSTimer ()); 
		}
	}
	
	/// <summary>
	/// All four cards get the same text, since they share one cooldown.
	/// </summary>
	public void DrawCardAdTime(string strTime) {
		if (uiCardButton5 != null) {
			uiCardButton5.GetComponent<CardButton>().DrawCardAdTime(strTime);
		} else {
			Debug.LogError("uiCardButton5 is null");
		}

		if (uiCardButton6 != null) {
			uiCardButton6.GetComponent<CardButton>().DrawCardAdTime(strTime);
		} else {
			Debug.LogError("uiCardButton6 is null");
		}
		if (uiCardButton7 != null) {
			uiCardButton7.GetComponent<CardButton>().DrawCardAdTime(strTime);
		} else {
			Debug.LogError("uiCardButton7 is null");
		}

		if (uiCardButton8 != null) {
			uiCardButton8.GetComponent<CardButton>().DrawCardAdTime(strTime);
		} else {
			Debug.LogError("uiCardButton8 is null");
		}
	}
	
	/// <summary>
	/// Persists the flag, then re-reads it so the cached bool matches storage. nNum outside 5 to 8
	/// changes nothing.
	/// </summary>
	public void SetCardAd(int nNum, bool bSet) {
		Debug.LogError ("SetCardAd"+nNum+" set:"+bSet);
		switch (nNum) {
		case 5:
			AdsTimerOn5 = bSet;
			if(bSet) {
				PlayerPrefs.SetString("CardAdOn5","1");
				PlayerPrefs.Save();
			} else {
				PlayerPrefs.DeleteKey("CardAdOn5");
				PlayerPrefs.Save();
			}
			break;
		case 6:
			AdsTimerOn6 = bSet;
			if(bSet) {
				PlayerPrefs.SetString("CardAdOn6","1");
				PlayerPrefs.Save();
			} else {
				PlayerPrefs.DeleteKey("CardAdOn6");
				PlayerPrefs.Save();
			}
			break;
		case 7:
			AdsTimerOn7 = bSet;
			if(bSet) {
				PlayerPrefs.SetString("CardAdOn7","1");
				PlayerPrefs.Save();
			} else {
				PlayerPrefs.DeleteKey("CardAdOn7");
				PlayerPrefs.Save();
			}
			break;
		case 8:
			AdsTimerOn8 = bSet;
			if(bSet) {
				PlayerPrefs.SetString("CardAdOn8","1");
				PlayerPrefs.Save();
			} else {
				PlayerPrefs.DeleteKey("CardAdOn8");
				PlayerPrefs.Save();
			}
			break;
		default:
			break;
		}//switch

		getCurrentCard_AdOn (nNum);
	}

	private void saveCurrentTime()
	{
		if (PlayerPrefs.HasKey("checkTime")==false) 
		{
			startTime = DateTime.Now;
			PlayerPrefs.SetString("checkTime",DateTime.Now.ToString());
			PlayerPrefs.Save(); 
		} 
		else 
		{
			_startTime = PlayerPrefs.GetString("checkTime");
			startTime = DateTime.Parse(_startTime);
		}
	}
	
	private void deleteCurrentCard_AdOn(int nNum){
		switch(nNum){
		case 5:
			PlayerPrefs.DeleteKey("CardAdOn5");
			PlayerPrefs.Save();
			break;
		case 6:
			PlayerPrefs.DeleteKey("CardAdOn6");
			PlayerPrefs.Save();
			break;
		case 7:
			PlayerPrefs.DeleteKey("CardAdOn7");
			PlayerPrefs.Save();
			break;
		case 8:
			PlayerPrefs.DeleteKey("CardAdOn8");
			PlayerPrefs.Save();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// A missing key sets the card's cached flag to false.
	/// </summary>
	private void getCurrentCard_AdOn(int nNum){
		string _strAdOn = "1";
		switch(nNum){
		case 5:
			if (PlayerPrefs.HasKey ("CardAdOn5") == true) {
				_strAdOn = PlayerPrefs.GetString("CardAdOn5");
			} else {
				_strAdOn = "0";
			}
			break;
		case 6:
			if (PlayerPrefs.HasKey ("CardAdOn6") == true) {
				_strAdOn = PlayerPrefs.GetString("CardAdOn6");
			} else {
				_strAdOn = "0";
			}
			break;
		case 7:
			if (PlayerPrefs.HasKey ("CardAdOn7") == true) {
				_strAdOn = PlayerPrefs.GetString("CardAdOn7");
			} else {
				_strAdOn = "0";
			}
			break;
		case 8:
			if (PlayerPrefs.HasKey ("CardAdOn8") == true) {
				_strAdOn = PlayerPrefs.GetString("CardAdOn8");
			} else {
				_strAdOn = "0";
			}
			break;
		default:
			break;
		}
		
		if (_strAdOn == "1") {
			if (nNum == 5) {
				AdsTimerOn5 = true;
			} else if (nNum == 6) {
				AdsTimerOn6 = true;
			} else if (nNum == 7) {
				AdsTimerOn7 = true;
			} else if (nNum == 8) {
				AdsTimerOn8 = true;
			}
		} else {
			if (nNum == 5) {
				AdsTimerOn5 = false;
			} else if (nNum == 6) {
				AdsTimerOn6 = false;
			} else if (nNum == 7) {
				AdsTimerOn7 = false;
			} else if (nNum == 8) {
				AdsTimerOn8 = false;
			}
		}
	}
	
	private void saveCurrentCard_AdOn(int nNum){
		
	}
	
	/// <summary>
	/// Needs startTime set by CheckCardStatus or StartAdCheck first. Hours are zero-padded here,
	/// unlike in CardButton's timer.
	/// </summary>
	private IEnumerator ADSTimer()
	{
		Debug.LogError("Start ADSTimer");
		m_bIsTimerRunning = true;
		
		nowTime = DateTime.Now;
		compareTime = nowTime - startTime;
		
		yield return new WaitForSeconds(0.2f);

		while(TargetTime >= compareTime.TotalSeconds && m_bIsShowUI)
		{
			nowTime = DateTime.Now;
			compareTime = nowTime - startTime;
			
			double lFromts = compareTime.TotalSeconds;
			
			double Traget = TargetTime -lFromts;
			string ViewTime = Math.Round(Traget, 0, MidpointRounding.AwayFromZero).ToString();
			
			double LastTimeDouble = Convert.ToDouble(ViewTime);
			TimeSpan tsByDouble = TimeSpan.FromSeconds(LastTimeDouble);
		
			string tmpTime = String.Format("{0:00}:{1:00}:{2:00}", tsByDouble.Hours, tsByDouble.Minutes, tsByDouble.Seconds);
			DrawCardAdTime(tmpTime);

			if (LastTimeDouble <= 0)
				break;

			yield return new WaitForSeconds(1f);
		}
		// Only while shown: clears all four flags and the stamp, then unlocks each card.
		if (m_bIsShowUI) {
			SetCardAd (5, false);
			SetCardAd (6, false);
			SetCardAd (7, false);
			SetCardAd (8, false);
			PlayerPrefs.DeleteKey ("checkTime");
			PlayerPrefs.Save ();
			Debug.LogError ("Check time End");


			uiCardButton5.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton6.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton7.GetComponent<CardButton>().DrawCardAdMode(true);
			uiCardButton8.GetComponent<CardButton>().DrawCardAdMode(true);
		}

		// Reset on every exit path so a later StartAdCheck can start a new countdown.
		m_bIsTimerRunning = false;
		yield return null;
	}
}
