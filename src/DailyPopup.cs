/*
 * Shows the daily attendance board and claims its reward. On Start or ShowPopup, CheckState sets
 * isGetReward from the checkDailyFlag key. It then takes the attendance count from per-user
 * PlayerPrefs or from the server, and RewardCheck and CheckButton redraw the board and the button
 * label. DailyAction, from the button or Escape, either sends the claim or closes the popup,
 * optionally after an ad. A claim's reply, AttendResult, caches the new count, grants rubies and
 * the item, and normally ends in CheckGiftReward. _bAction blocks re-entry while a request or
 * claim is in flight.
 */
using System;
using UnityEngine;

public class DailyPopup : MonoBehaviour
{
	/// <summary>
	/// Static and shared by all instances. It is false while the checkDailyFlag key exists (a claim
	/// is open) and true otherwise; CheckGiftReward sets it true and deletes the key.
	/// </summary>
	public static bool isGetReward;

	public GameObject[] m_objCheck;

	public UITweener[] m_objEffect;

	public UILabel ButtonLabel;

	public string RewardButton = "Get Reward";

	public string CloseButton = "Close";

	public string PopupTitle = "Reward Success";

	public string RewardOK_Normal = "Reward receive success.";

	public string RewardOK_Mail = "Reward receive to Mail Box.";

	public Vector3 PopupWindowSize = Vector3.one;

	public MyPopupDialog ResultPop = new MyPopupDialog();

	/// <summary>
	/// -1 until it is read from PlayerPrefs or the server.
	/// </summary>
	private int _nDailyCount = -1;

	/// <summary>
	/// Kept as is when the server returns no date.
	/// </summary>
	private string _strDate = "2014/09/29 00:00:00";

	/// <summary>
	/// While true, DailyAction and RefreshDaily return without doing anything.
	/// </summary>
	private bool _bAction;

	/// <summary>
	/// Set by ShowPopup. It makes the close path hide this object instead of calling StartManager,
	/// and it is cleared after each close.
	/// </summary>
	private bool _bCheck;

	private bool _isMail;

	public bool checkState
	{
		get
		{
			return this._bCheck;
		}
	}

	private void OnEnable()
	{
		this._bAction = false;
		// Disables the shared back-key handler while the popup is up, because Update handles
		// Escape itself.
		MyAndroidBackKey.isInactive = true;
	}

	private void OnDisable()
	{
		MyAndroidBackKey.isInactive = false;
	}

	private void Start()
	{
		this.CheckState();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.DailyAction();
		}
	}

	private void CheckState()
	{
		bool hasDailyFlag = PlayerPrefs.HasKey("checkDailyFlag");
		if (!hasDailyFlag)
		{
			DailyPopup.isGetReward = true;
		}
		else
		{
			DailyPopup.isGetReward = false;
		}
		string strMyId = LoginManager.Instance.m_strMyId;
		// The cached count is used only when no claim is open and both per-user keys exist;
		// otherwise the server is asked.
		if (!hasDailyFlag && PlayerPrefs.HasKey("AttendToday_" + strMyId) && PlayerPrefs.HasKey("AttendDay_" + strMyId))
		{
			this._strDate = PlayerPrefs.GetString("AttendToday_" + strMyId, this._strDate);
			this._nDailyCount = PlayerPrefs.GetInt("AttendDay_" + strMyId, 0);
			this.RewardCheck();
			this.CheckButton();
		}
		else
		{
			// Keeps DailyAction blocked until the server callback below clears the flag.
			this._bAction = true;
			LoginManager.Instance.GetDaily(delegate(ushort _sDaily, string _strServerDate)
			{
				Debug.Log("Server Date : " + _strServerDate);
				// No server date: with a claim open the board shows zero checks, otherwise it
				// shows the server count.
				if (_strServerDate == "0" || string.IsNullOrEmpty(_strServerDate))
				{
					if (!DailyPopup.isGetReward)
					{
						this._nDailyCount = 0;
					}
					else
					{
						this._nDailyCount = _sDaily;
					}
				}
				else
				{
					// Reads the first six characters as two-digit year, month and day, and
					// prefixes the century "20".
					this._strDate = string.Format("20{0}/{1}/{2} 00:00:00", _strServerDate.Substring(0, 2), _strServerDate.Substring(2, 2), _strServerDate.Substring(4, 2));
					this._nDailyCount = _sDaily;
					Debug.Log(_strServerDate + ", Date : " + this._strDate + ", Count : " + this._nDailyCount);
				}
				this.RewardCheck();
				this.CheckButton();
				this._bAction = false;
			});
		}
	}

	/// <summary>
	/// Deletes both per-user cache keys so that CheckState must ask the server; this is skipped
	/// while a request is pending.
	/// </summary>
	public void RefreshDaily()
	{
		if (!this._bAction)
		{
			string strMyId = LoginManager.Instance.m_strMyId;
			if (PlayerPrefs.HasKey("AttendToday_" + strMyId))
			{
				PlayerPrefs.DeleteKey("AttendToday_" + strMyId);
				PlayerPrefs.Save();
			}
			if (PlayerPrefs.HasKey("AttendDay_" + strMyId))
			{
				PlayerPrefs.DeleteKey("AttendDay_" + strMyId);
				PlayerPrefs.Save();
			}
			this.CheckState();
		}
	}

	/// <summary>
	/// Marks the popup as opened on demand before activating it, so closing it later only hides it.
	/// </summary>
	public void ShowPopup()
	{
		this._bCheck = true;
		base.gameObject.SetActive(true);
		this.CheckState();
	}

	public void CheckButton()
	{
		if (DailyPopup.isGetReward)
		{
			this.ChangeClose();
		}
		else
		{
			this.ChangeGetReward();
		}
	}

	public void ChangeGetReward()
	{
		if (this.ButtonLabel != null)
		{
			this.ButtonLabel.text = Localization.instance.Get(this.RewardButton);
		}
	}

	public void ChangeClose()
	{
		if (this.ButtonLabel != null)
		{
			this.ButtonLabel.text = Localization.instance.Get(this.CloseButton);
		}
	}

	public void DailyAction()
	{
		if (!this._bAction)
		{
			this._bAction = true;
			// A claim is open: this sends it, and _bAction stays set until AttendResult's chain
			// clears it.
			if (!DailyPopup.isGetReward)
			{
				LoginManager.Instance.SendDailyCheck(new LoginManager.AttendResult(this.AttendResult));
			}
			else
			{
				if (!this._bCheck)
				{
					// AttendResult sets ShowAdMob_Attend to 1, so the first close after a claim
					// shows an ad and resets the flag before moving on.
					int nShowAdMob = PlayerPrefs.GetInt("ShowAdMob_Attend", 0);
					if (nShowAdMob == 1)
					{
						if (LoginManager.Instance.m_objLoading != null)
						{
							LoginManager.Instance.m_objLoading.SetActive(true);
						}
						LoginManager.Instance.ShowAD(0, delegate
						{
							Debug.LogError("애드몹 광고출력 finish");
							if (LoginManager.Instance.m_objLoading != null)
							{
								LoginManager.Instance.m_objLoading.SetActive(false);
							}
							PlayerPrefs.SetInt("ShowAdMob_Attend", 0);
							PlayerPrefs.Save();
							if (StartManager.Instance != null)
							{
								StartManager.Instance.CheckPopup("Daily");
							}
						});
					}
					else if (StartManager.Instance != null)
					{
						StartManager.Instance.CheckPopup("Daily");
					}
				}
				else
				{
					int nShowAdMob = PlayerPrefs.GetInt("ShowAdMob_Attend", 0);
					if (nShowAdMob == 1)
					{
						if (LoginManager.Instance.m_objLoading != null)
						{
							LoginManager.Instance.m_objLoading.SetActive(true);
						}
						LoginManager.Instance.ShowAD(0, delegate
						{
							Debug.LogError("애드몹 광고출력 finish");
							if (LoginManager.Instance.m_objLoading != null)
							{
								LoginManager.Instance.m_objLoading.SetActive(false);
							}
							PlayerPrefs.SetInt("ShowAdMob_Attend", 0);
							PlayerPrefs.Save();
							base.gameObject.SetActive(false);
						});
					}
					else
					{
						base.gameObject.SetActive(false);
					}
				}
				// _bAction is left true here; OnEnable clears it the next time the popup is shown.
				this._bCheck = false;
			}
		}
	}

	private void RewardCheck()
	{
		// C# % keeps the sign, so this test holds for the -1 start value, for 0 and for every
		// multiple of 28. For a count of 28, the loop lights all 28 checks once the reward is
		// taken, hides them while a claim is open, and shows effect slot 0 only while a claim is
		// open.
		if (this._nDailyCount % 28 - 1 < 0)
		{
			for (int i = 0; i < this._nDailyCount && i < this.m_objCheck.Length; i++)
			{
				if (DailyPopup.isGetReward)
				{
					this.m_objCheck[i].SetActive(true);
				}
				else
				{
					this.m_objCheck[i].SetActive(false);
				}
			}
			if (!DailyPopup.isGetReward && this.m_objEffect[0] != null)
			{
				this.m_objEffect[0].gameObject.SetActive(true);
			}
			else
			{
				this.m_objEffect[0].gameObject.SetActive(false);
			}
		}
		else if (this.m_objCheck != null)
		{
			// Otherwise lights the first count % 28 days and turns off their effects. For example,
			// a count of 30 lights days 0 and 1, and slot 2 gets the effect while a claim is open.
			for (int j = 0; j < this._nDailyCount % 28; j++)
			{
				if (j >= this.m_objCheck.Length)
				{
					break;
				}
				this.m_objCheck[j].SetActive(true);
				if (this.m_objEffect[j] != null)
				{
					this.m_objEffect[j].gameObject.SetActive(false);
				}
			}
			if (this.m_objEffect[this._nDailyCount % 28] != null)
			{
				if (!DailyPopup.isGetReward && this.m_objEffect[this._nDailyCount % 28] != null)
				{
					this.m_objEffect[this._nDailyCount % 28].gameObject.SetActive(true);
				}
				else
				{
					this.m_objEffect[this._nDailyCount % 28].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// The server's reply to a claim. It caches the new count and today's date per user and arms
	/// the after-claim ad. It then grants rubies and the reward, and finishes through
	/// CheckGiftReward, either directly or after a result popup for mail rewards.
	/// </summary>
	public void AttendResult(ushort _sDaily, ushort _sRuby, ushort _sRewardType, uint _nCount)
	{
		PlayerPrefs.SetInt("ShowAdMob_Attend", 1);
		PlayerPrefs.Save();
		this._nDailyCount = _sDaily;
		string strMyId = LoginManager.Instance.m_strMyId;
		PlayerPrefs.SetInt("AttendDay_" + strMyId, this._nDailyCount);
		PlayerPrefs.SetString("AttendToday_" + strMyId, DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss"));
		PlayerPrefs.Save();
		string text = string.Empty;
		this._isMail = false;
		if (CashManager.Instance != null)
		{
			CashManager.Instance.EarnDiamond(_sRuby);
		}
		// Type 1014 is not added as an item: the text says it went to the mail box, and
		// CheckGiftBox runs before the claim completes.
		if (_sRewardType != 1014)
		{
			LoginManager.AddItem(_sRewardType, (int)_nCount);
			text = this.RewardOK_Normal;
			this._isMail = false;
		}
		else
		{
			text = this.RewardOK_Mail;
			this._isMail = true;
		}
		// With no popup template set, the claim finishes here without CheckGiftReward, so
		// checkDailyFlag and the review logic are left untouched.
		if (this.ResultPop != null)
		{
			Debug.LogError("[devuser]17 check review popup");
			MainMenu.Instance.CheckPopup(true);
			if (this._isMail)
			{
				MyPopupDialog myPopupDialog = UnityEngine.Object.Instantiate(this.ResultPop) as MyPopupDialog;
				myPopupDialog.transform.parent = base.transform;
				myPopupDialog.transform.localPosition = Vector3.zero;
				myPopupDialog.transform.localScale = Vector3.one;
				myPopupDialog.InitDialog(this.PopupWindowSize, this.PopupTitle, text, new MyPopupDialog.delegateDialogResult(this.CheckGiftReward), new MyPopupDialog.delegateDialogResult(this.CheckGiftReward));
			}
			else
			{
				this.CheckGiftReward();
			}
		}
		else
		{
			Debug.LogError("[devuser]18 check review popup");
			DailyPopup.isGetReward = true;
			this.RewardCheck();
			if (this._isMail)
			{
				LoginManager.Instance.CheckGiftBox(delegate
				{
					this.CheckButton();
					this._bAction = false;
				});
			}
			else
			{
				this.CheckButton();
				this._bAction = false;
			}
		}
	}

	/// <summary>
	/// Completes a claim. It marks the reward taken and redraws the board, and for mail rewards it
	/// refreshes the gift box first. It then clears _bAction and deletes checkDailyFlag, so later
	/// CheckState calls see no open claim.
	/// </summary>
	private void CheckGiftReward()
	{
		DailyPopup.isGetReward = true;
		this.RewardCheck();
		if (this._isMail)
		{
			LoginManager.Instance.CheckGiftBox(delegate
			{
				this.CheckButton();
				this._bAction = false;
				if (PlayerPrefs.HasKey("checkDailyFlag"))
				{
					PlayerPrefs.DeleteKey("checkDailyFlag");
					PlayerPrefs.Save();
				}
			});
		}
		else
		{
			this.CheckButton();
			this._bAction = false;
			if (PlayerPrefs.HasKey("checkDailyFlag"))
			{
				PlayerPrefs.DeleteKey("checkDailyFlag");
				PlayerPrefs.Save();
			}
		}
		MainMenu.Instance.CheckPopup(false);
		MyAndroidBackKey.isInactive = true;
		// ReviewEvent drives a review prompt. The key is created at 0 before day 3, the prompt is
		// requested on claims with a count of exactly 3 or 7, and once the count passes 7 the key
		// becomes -1, which stops any further prompts.
		if (this._nDailyCount < 3)
		{
			if (!PlayerPrefs.HasKey("ReviewEvent"))
			{
				PlayerPrefs.SetInt("ReviewEvent", 0);
				PlayerPrefs.Save();
			}
		}
		else if (PlayerPrefs.HasKey("ReviewEvent"))
		{
			int nReviewEvent = PlayerPrefs.GetInt("ReviewEvent");
			if (nReviewEvent >= 0)
			{
				if (this._nDailyCount == 3 || this._nDailyCount == 7)
				{
					Debug.LogError("SetReviewPopup");
					LoginManager.Instance.SetReviewPopup(true);
				}
				if (this._nDailyCount > 7)
				{
					PlayerPrefs.SetInt("ReviewEvent", -1);
					PlayerPrefs.Save();
				}
			}
		}
		else
		{
			// The key was missing, so it is created at 0 and the same check as above runs.
			PlayerPrefs.SetInt("ReviewEvent", 0);
			PlayerPrefs.Save();
			int nReviewEvent = PlayerPrefs.GetInt("ReviewEvent");
			if (nReviewEvent >= 0)
			{
				if (this._nDailyCount == 3 || this._nDailyCount == 7)
				{
					LoginManager.Instance.SetReviewPopup(true);
				}
				if (this._nDailyCount > 7)
				{
					PlayerPrefs.SetInt("ReviewEvent", -1);
					PlayerPrefs.Save();
				}
			}
		}
	}
}
