using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The lottery menu: a cover shown while a purchase popup is open, and the 3-hour cooldown of its
/// free (rewarded-ad) card buttons, kept in the same keys as CashPopup ("checkTime", "CardAdOn5".."8").
/// </summary>
public class myLotteryMenu : MonoBehaviour
{
	public GameObject m_objPopupCover;
	public CardButton[] m_FreeCards = new CardButton[0];

	private const int TargetTime = 10800;
	private bool m_bIsTimerRunning = false;

	void OnEnable()
	{
		m_bIsTimerRunning = false;
		if (PlayerPrefs.HasKey("checkTime") && LeftSeconds() > 0)
		{
			foreach (CardButton card in m_FreeCards)
				if (PlayerPrefs.HasKey("CardAdOn" + card.m_nFreeAD))
					card.DrawCardAdMode(false);
			StartCoroutine(ADSTimer());
		}
	}

	public void Popup(bool _bShow)
	{
		m_objPopupCover.SetActive(_bShow);
	}

	public void StartAdCheck(int nNum)
	{
		PlayerPrefs.SetString("CardAdOn" + nNum, "1");
		if (!PlayerPrefs.HasKey("checkTime") || LeftSeconds() <= 0)
			PlayerPrefs.SetString("checkTime", DateTime.Now.ToString());
		PlayerPrefs.Save();
		if (!m_bIsTimerRunning)
			StartCoroutine(ADSTimer());
	}

	private double LeftSeconds()
	{
		return TargetTime - (DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("checkTime"))).TotalSeconds;
	}

	private IEnumerator ADSTimer()
	{
		m_bIsTimerRunning = true;
		double left;
		while ((left = Math.Round(LeftSeconds())) > 0)
		{
			TimeSpan ts = TimeSpan.FromSeconds(left);
			foreach (CardButton card in m_FreeCards)
				card.DrawCardAdTime(String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds));
			yield return new WaitForSeconds(1f);
		}
		PlayerPrefs.DeleteKey("checkTime");
		foreach (CardButton card in m_FreeCards)
			card.DrawCardAdMode(true);
		m_bIsTimerRunning = false;
	}
}
