using UnityEngine;
using System;

/// <summary>
/// The card lottery menu: a dimmed overlay while one of its popups is open, and the start of a card's
/// ad cool-down after a free (ad) card, kept in the same prefs the cash shop reads (CardAdOnN, checkTime).
/// </summary>
public class myLotteryMenu : MonoBehaviour
{
	public GameObject m_objPopup;

	public void Popup(bool _bShow)
	{
		if (m_objPopup != null)
			m_objPopup.SetActive(_bShow);
	}

	public void StartAdCheck(int _nNum)
	{
		PlayerPrefs.SetString("CardAdOn" + _nNum, "1");
		if (!PlayerPrefs.HasKey("checkTime"))
			PlayerPrefs.SetString("checkTime", DateTime.Now.ToString());
		PlayerPrefs.Save();
	}
}
