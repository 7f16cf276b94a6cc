/*
 * Sells a card pack for diamonds or, when m_nFreeAD is non-zero, grants it after a rewarded video
 * and then locks the button on a cooldown. A click goes from OnClick to a confirmation popup, then
 * OnPurchaseOk, then LoginManager.BuyCard with Result as the callback, and Result credits the
 * cards through CashManager. After an ad grant, StartAdCheck stores the shared "checkTime" stamp
 * and this card's CardAdOn flag in PlayerPrefs and hands the countdown to the parent CashPopup or
 * lottery menu. That owner then drives the button's look through DrawCardAdMode and
 * DrawCardAdTime.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CardButton : MonoBehaviour
{
	/// <summary>
	/// Each entry's numeric value is the card-type index passed to LoginManager and CashManager, so
	/// reordering entries changes which card is priced, counted and bought.
	/// </summary>
	public enum eCardType { ALLRandom, Body, Wing, Option, ALLRandomA, BodyA, WingA, OptionA };
	public eCardType m_eType;
	public string m_strName = string.Empty;
	/// <summary>
	/// Cards granted per purchase; also added to the current holding in the Int16 limit check in
	/// OnClick.
	/// </summary>
	public int m_nCount = 1;	
	/// <summary>
	/// Diamond cost. The default stays unless Start gets a converted server price from 1 to 30.
	/// </summary>
	public int m_nPrice = 5;
	/// <summary>
	/// Picks the owner that runs the cooldown in StartAdCheck, and suppresses the success popup in
	/// Result when true.
	/// </summary>
	public bool m_bShop;

	public GameObject m_objCashShop;
	public GameObject m_objMyLotteryMenu;

	public UILabel priceLabel;
	/// <summary>
	/// Zero means a paid card. Values 5 to 8 select the CardAdOn key and this button's slot in
	/// CashPopup. Any other non-zero value still takes the ad path but stores no flag.
	/// </summary>
	public int m_nFreeAD;

	/// <summary>
	/// Cooldown length in seconds, compared with seconds elapsed since the "checkTime" stamp. Only
	/// this class's own timer uses it; CashPopup has its own length.
	/// </summary>
	private int TargetTime = 30; 
	private bool AdsTimerON = false; 
	private bool isAvailable = true;
	private DateTime nowTime ; 
	private DateTime startTime; 
	private TimeSpan compareTime; 
	public UILabel checktimeLabel;
	public UISprite freeImage;
	public UISprite cardImage;
	public UIButton buttonFree;
	public GameObject m_objPurchseButton;

	private string _startTime;
	private bool m_bIsShowUI = true;

	void Start()
	{
		// 서버에서 가격을 보내주는 부분이 있어서 가격을 받아서 갱신하고 가격이 30보다 크면 가격을 변경하지 않는다.
		if( LoginManager.Instance != null )
		{
			// A zero reply means the server sent no price, so the inspector price is kept.
			short serverPrice = LoginManager.Instance.GetCardPrice( (int)m_eType );
			if( serverPrice != 0 )
			{
				int nPrice = LoginManager.Instance.getRubyCount( (ushort)serverPrice );
				// Example: a converted price of 12 replaces the default 5, while 45, 0 or a
				// negative value leaves 5 in place.
				if( nPrice > 0 && nPrice <= 30) // 많이 와도 로비에서는 30을 보관 못함
					m_nPrice = nPrice;
			}
		}
		
		// Set after the possible override so the label shows the final price.
		if( priceLabel != null )
			priceLabel.text = m_nPrice.ToString();
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public void StartCheck()
	{
	}

	public void StopCheck()
	{
	}

	/// <summary>
	/// Needs startTime set beforehand. Each pass recomputes elapsed time from the wall clock, so
	/// frame delays do not make it drift. When time runs out it clears the stamp and this card's
	/// flag and re-enables the button.
	/// </summary>
	private IEnumerator ADSTimer()
	{
		nowTime = DateTime.Now;
		compareTime = nowTime - startTime;
		
		yield return new WaitForSeconds(0.2f);
		
		while(TargetTime >= compareTime.TotalSeconds && m_bIsShowUI)
		{
			nowTime = DateTime.Now;
			compareTime = nowTime - startTime;
			
			double lFromts = compareTime.TotalSeconds;
			
			double Traget = TargetTime -lFromts;
			// Rounds to whole seconds: 12.5 remaining shows 13, and 0.4 shows 0, which ends the
			// loop below.
			string ViewTime = Math.Round(Traget, 0, MidpointRounding.AwayFromZero).ToString();
			
			double LastTimeDouble = Convert.ToDouble(ViewTime);
			TimeSpan tsByDouble = TimeSpan.FromSeconds(LastTimeDouble);
			// Hours are unpadded here, so 75 seconds shows "0:01:15".
			checktimeLabel.text = String.Format("{0:D}:{1:D2}:{2:D2}", tsByDouble.Hours, tsByDouble.Minutes, tsByDouble.Seconds);
			Debug.LogError("Check time count");

			// Breaking at zero makes 0:00:00 the last label shown, with no extra one-second wait.
			if (LastTimeDouble <= 0)
				break;

			yield return new WaitForSeconds(1f);
		}
		// Only when the UI is still shown, so a loop ended by hiding leaves the stored stamp for
		// the next check.
		if (m_bIsShowUI) {
			isAvailable = true;
			AdsTimerON = false;
			PlayerPrefs.DeleteKey ("checkTime");
			PlayerPrefs.Save ();
			ButtonUpdate ();
			Debug.LogError ("Check time End");
			deleteCurrentCard_AdOn ();
		}
		
		yield return null;
	}

	/// <summary>
	/// No timer, or no stored stamp, means available. A stamp within TargetTime locks the button
	/// and restarts the countdown. An expired stamp unlocks the button and removes the stored keys.
	/// Example: with TargetTime 30 and a stamp 12 s old, 12 ≤ 30, so the button stays locked.
	/// </summary>
	private void CheckCardStatus()
	{
		if (AdsTimerON == false) {
			Debug.LogError("광고버튼 활성화."+m_nFreeAD);
			isAvailable = true;
			ButtonUpdate();
		} 
		else 
		{ 
			if (PlayerPrefs.HasKey("checkTime") == false) 
			{ 
				Debug.LogError("광고버튼 활성화."+m_nFreeAD);
				AdsTimerON = false;
				isAvailable = true;
				ButtonUpdate();
			} 
			else 
			{ 
				Debug.LogError("광고버튼 비활성화."+m_nFreeAD);
				_startTime = PlayerPrefs.GetString("checkTime"); 
				// Parses the string saveCurrentTime wrote with DateTime.Now.ToString(). Both use
				// the current culture, and fractional seconds are not written, so elapsed time
				// counts from the whole second.
				startTime = DateTime.Parse(_startTime); 
				nowTime = DateTime.Now; 
				compareTime = nowTime - startTime; 
				
				Debug.Log(compareTime.TotalSeconds); 
				
				if (TargetTime >= compareTime.TotalSeconds) 
				{ 
					isAvailable = false;
					AdsTimerON = true;
					ButtonUpdate();
					StopCoroutine(ADSTimer()); 
					StartCoroutine(ADSTimer()); 
					Debug.LogError("광고타이머작동"+m_nFreeAD); 
				} 
				else 
				{ 
					isAvailable = true;
					AdsTimerON = false;
					ButtonUpdate();
					PlayerPrefs.DeleteKey("checkTime"); 
					PlayerPrefs.Save(); 
           			deleteCurrentCard_AdOn();
				} 
			} 
		} 
	}

	/// <summary>
	/// Applies isAvailable to the button, the card's alpha, the free badge and the countdown label.
	/// Locked means disabled, half-transparent, badge hidden and time shown.
	/// </summary>
	private void ButtonUpdate()
	{
		if (m_nFreeAD == 0) //대부분의 카드는 freeAD와 상관 없다.
			return ;

		if (buttonFree != null)
		{
			buttonFree.isEnabled = isAvailable;
		}
		if (freeImage != null) 
		{
			if (!isAvailable) 
			{
				if (cardImage != null)
				{
					cardImage.alpha = 0.5f;	
				}
				freeImage.enabled = false;
				// checktimeLabel is used unchecked, so it must be assigned whenever freeImage is.
				checktimeLabel.enabled = true;
				Debug.LogError("Show:Time:"+m_nFreeAD);
			} else {
				if (cardImage != null)
				{
					cardImage.alpha = 1f;
				}
				freeImage.enabled = true;
				checktimeLabel.enabled = false;
				return;	
			}
		}
	}

	/// <summary>
	/// Both branches cap the holding at Int16.MaxValue (32767). Only the paid branch also requires
	/// CheckDiamond. Example: holding 32760 with m_nCount 10 gives 32770 &gt; 32767, so LIMIT_COUNT
	/// shows "7". Holding 32767 shows MAX_COUNT, where both buttons cancel.
	/// </summary>
	private void OnClick ()
	{
		if (m_nFreeAD == 0) {
			//캐쉬샵
			if (CashManager.Instance != null) {
				// Raised before any popup so CashPopup.Update ignores Escape while a dialog is
				// open. The cancel and OK handlers lower it.
				CashPopup.isPurchasing = true;
				if (CashManager.Instance.CheckDiamond (m_nPrice)) {
					if (CashManager.Instance.GetCardCount ((int)m_eType) >= Int16.MaxValue) {
						CashManager.Instance.ShowPopup ("MAX_COUNT", null, new MyPopupDialog.delegateDialogResult (PurchaseCancel), new MyPopupDialog.delegateDialogResult (PurchaseCancel));
					} else if (m_nCount > 1 && CashManager.Instance.GetCardCount ((int)m_eType) + m_nCount > Int16.MaxValue) {
						// The holding is below 32767 in this branch, so the Int16 cast fits.
						string strCount = ((Int16.MaxValue) - (Int16)CashManager.Instance.GetCardCount ((int)m_eType)).ToString ();
						CashManager.Instance.ShowPopup ("LIMIT_COUNT", new string[]{ strCount }, new MyPopupDialog.delegateDialogResult (OnPurchaseOk), new MyPopupDialog.delegateDialogResult (PurchaseCancel));
					} else {
						CashManager.Instance.ShowPopup ("PURCHASE_CARD", new string[]{ m_nPrice.ToString (), Localization.instance.Get (m_strName), m_nCount.ToString () }, new MyPopupDialog.delegateDialogResult (OnPurchaseOk), new MyPopupDialog.delegateDialogResult (PurchaseCancel));
					}
				}
			}
		} else {
			if (CashManager.Instance != null) {
				CashPopup.isPurchasing = true;
				if (CashManager.Instance.GetCardCount ((int)m_eType) >= Int16.MaxValue) {
					CashManager.Instance.ShowPopup ("MAX_COUNT", null, new MyPopupDialog.delegateDialogResult (PurchaseCancel), new MyPopupDialog.delegateDialogResult (PurchaseCancel));
				} else if (m_nCount > 1 && CashManager.Instance.GetCardCount ((int)m_eType) + m_nCount > Int16.MaxValue) {
					string strCount = ((Int16.MaxValue) - (Int16)CashManager.Instance.GetCardCount ((int)m_eType)).ToString ();
					CashManager.Instance.ShowPopup ("LIMIT_COUNT", new string[]{ strCount }, new MyPopupDialog.delegateDialogResult (OnPurchaseOk), new MyPopupDialog.delegateDialogResult (PurchaseCancel));
				} else {
					// Ad cards skip the confirmation popup.
					OnPurchaseOk ();
				}
			}
		}
	}
	
	/// <summary>
	/// The paid path sends the balance after the price to BuyCard. The local deduction happens
	/// later in Result. The ad path plays a rewarded video, and only result code 2 proceeds to
	/// BuyCard with the balance unchanged; any other code just lowers isPurchasing.
	/// </summary>
	public void OnPurchaseOk()
	{
		if (m_nFreeAD == 0) {
			if (LoginManager.Instance != null) {
				ushort rubycount = LoginManager.Instance.setRubyCount ((ushort)(CashManager.GameDiamond - m_nPrice));
				LoginManager.Instance.BuyCard ((ushort)m_eType, rubycount, new LoginManager.ReceiveCallback (Result));
			}
		} else {

			LoginManager.Instance.ShowADwithReward ("rewardedVideoZone", (resultCode) => { //운영용

				if (LoginManager.Instance.m_objLoading != null) {
					LoginManager.Instance.m_objLoading.SetActive (false);
				}
		
				if (resultCode == 2) { 
					Debug.LogError ("BuyCard Request");
					ushort rubycount = LoginManager.Instance.setRubyCount ((ushort)CashManager.GameDiamond);
					LoginManager.Instance.BuyCard ((ushort)m_eType, rubycount, new LoginManager.ReceiveCallback (Result));
				} else {
					Debug.LogError ("AdError Return:" + resultCode);
					CashPopup.isPurchasing = false;
				}
			});
		}
	}

    public void PurchaseCancel()
	{
		CashPopup.isPurchasing = false;
	}
	public void NormalCancel()
	{
		CashPopup.isPurchasing = false;
	}
	
	public void NormalOK()
	{
		CashPopup.isPurchasing = false;
	}
	
	/// <summary>
	/// For paid cards, SpendDiamond must succeed before EarnCard, so a failed spend grants nothing
	/// and shows no popup. Ad cards are granted without a spend. StartAdCheck then runs 1.3 s later
	/// through Invoke by name, so renaming that method breaks the cooldown.
	/// </summary>
	public void Result()
	{
		if (m_nFreeAD == 0) {
			if (CashManager.Instance.SpendDiamond (m_nPrice)) {
				CashManager.Instance.EarnCard ((int)m_eType, m_nCount);
				
				CashManager.Instance.ShowPopup ("PURCHASE_CARD_OK", new string[]{ Localization.instance.Get (m_strName), m_nCount.ToString () }, 
                                               new MyPopupDialog.delegateDialogResult(NormalOK), new MyPopupDialog.delegateDialogResult (NormalCancel));
			}
		} else {
			CashManager.Instance.EarnCard ((int)m_eType, m_nCount);
			if((m_bShop == false))
			{
				CashManager.Instance.ShowPopup ("PURCHASE_CARD_OK", new string[]{ Localization.instance.Get (m_strName), m_nCount.ToString () }, 
				                                new MyPopupDialog.delegateDialogResult(NormalOK), new MyPopupDialog.delegateDialogResult (NormalCancel));
			}
				
				Invoke("StartAdCheck", 1.3f);
		}
	}
	
	#region Card button Ad mode
	/// <summary>
	/// saveCurrentTime runs first so the stamp exists before CashPopup.StartAdCheck or the lottery
	/// menu reads it.
	/// </summary>
	private void StartAdCheck() {
		Debug.LogError("StartAdCheck After Ad Finished");
		
		saveCurrentTime();
		saveCurrentCard_AdOn();
		AdsTimerON = true; 
		isAvailable = false;
		ButtonUpdate();
		
		if(m_bShop == false) {
			// m_objCashShop must be assigned. GetComponentInChildren also searches the object
			// itself.
			CashPopup _cashPop = m_objCashShop.GetComponentInChildren<CashPopup>();
			if (_cashPop == null)
				Debug.LogError("CardButton:_cashPop is null");
			else
				_cashPop.StartAdCheck(m_nFreeAD);
		} else {
			myLotteryMenu _MyLotteryMenu = m_objMyLotteryMenu.GetComponentInChildren<myLotteryMenu>();
			if (_MyLotteryMenu == null)
				Debug.LogError("CardButton:_MyLotteryMenu is null");
			else
				_MyLotteryMenu.StartAdCheck(m_nFreeAD);

			// In the lottery path, the purchase button is refreshed after the cooldown starts.
			MyLotteryButton _purchaseButton = m_objPurchseButton.GetComponentInChildren<MyLotteryButton>();
			if (_purchaseButton == null)
				Debug.LogError("CardButton:_purchaseButton is null");
			else
				_purchaseButton.Check();
		}
	}


	/// <summary>
	/// An existing stamp is kept, so a second ad inside a running window does not restart it. The
	/// key is shared with CashPopup, so the first ad watched sets the window for all four cards.
	/// </summary>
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
	
	//CashPopup.cs와 중복
	private void deleteCurrentCard_AdOn(){
		switch(m_nFreeAD){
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
	//CashPopup.cs와 중복
	private void getCurrentCard_AdOn(){
		string _strAdOn = "1";
		switch(m_nFreeAD){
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
			AdsTimerON = true;
		} else {
			AdsTimerON = false;
		}
		
		Debug.LogError("card adstimerON:"+AdsTimerON);
	}
	//CashPopup.cs와 중복
	private void saveCurrentCard_AdOn(){
		switch(m_nFreeAD){
			case 5:
				if (PlayerPrefs.HasKey ("CardAdOn5") == false) {
					PlayerPrefs.SetString("CardAdOn5","1");
					PlayerPrefs.Save();
				}
				break;
			case 6:
				if (PlayerPrefs.HasKey ("CardAdOn6") == false) {
					PlayerPrefs.SetString("CardAdOn6","1");
					PlayerPrefs.Save();
				}
				break;
			case 7:
				if (PlayerPrefs.HasKey ("CardAdOn7") == false) {
					PlayerPrefs.SetString("CardAdOn7","1");
					PlayerPrefs.Save();
				}
				break;
			case 8:
				if (PlayerPrefs.HasKey ("CardAdOn8") == false) {
					PlayerPrefs.SetString("CardAdOn8","1");
					PlayerPrefs.Save();
				}
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Called by the owning popup. Available clears the stored flag and locked sets it.
	/// ButtonUpdate runs 0.1 s later through Invoke by name.
	/// </summary>
	public void DrawCardAdMode(bool bAvaliable){
		AdsTimerON = !bAvaliable;
		isAvailable = bAvaliable;
		
		if (AdsTimerON == true) {
			saveCurrentCard_AdOn();
		} else {
			deleteCurrentCard_AdOn();
		}
		
		Invoke("ButtonUpdate",0.1f);
	}
	
	/// <summary>
	/// Receives the owner's shared countdown text. checktimeLabel must be assigned.
	/// </summary>
	public void DrawCardAdTime(string strTime){
		checktimeLabel.text = strTime;
	}
	#endregion

	void OnDestroy() {
		StopCoroutine ("StatusCheck");
	}
}
