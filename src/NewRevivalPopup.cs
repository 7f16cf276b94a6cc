/*
 * Shows a revival offer with a countdown drawn as a shrinking filled sprite, and charges nPrice
 * diamonds to revive when the player accepts. The popup hides itself when the timer runs out or
 * after a revival attempt.
 */
using UnityEngine;
using System.Collections;

public class NewRevivalPopup : MonoBehaviour {

	public UISprite TimerSprite;
	public string strCostComment = string.Empty;
	public UILabel PriceLabel;

	public float WaitTime = 3.0f;

	private int nPrice = 1;
	private bool isEnable;
	private bool isRevival;

	/// <summary>
	/// Re-syncs with activeSelf on each read, so it stays correct even when OnEnable or OnDisable
	/// were skipped.
	/// </summary>
	public bool isEnabled{
		get{ 
			if (gameObject.activeSelf != isEnable) {
				isEnable = gameObject.activeSelf;
			}

			return isEnable;
		}
	}

	void OnEnable()
	{
		isEnable = true;
	}

	void OnDisable()
	{
		isEnable = false;
	}

	/// <summary>
	/// Activates the popup and replays its tweens only when hidden, then restarts the timer from
	/// full.
	/// </summary>
	public void ShowWithInit(int price)
	{
		TimerSprite.fillAmount = 1;

		nPrice = price;

		if (!isEnabled) {
			gameObject.SetActive (true);

			UITweener[] _tweens = gameObject.GetComponentsInChildren<UITweener>();
			if (_tweens != null) {
				for (int i = 0; i < _tweens.Length; ++i) {
					_tweens[i].Reset();
					_tweens[i].enabled = true;
					_tweens[i].Play(true);
				}
			}
		}

		if (PriceLabel != null) {
			PriceLabel.text = string.Format (Localization.instance.Get (strCostComment), nPrice);
		}

		if (TimerSprite != null) {
			if (TimerSprite.type != UISprite.Type.Filled) {
				TimerSprite.type = UISprite.Type.Filled;
			}

			TimerSprite.fillAmount = 1;
		}

		StopCoroutine ("CheckTimer");
		StartCoroutine ("CheckTimer");
	}

	/// <summary>
	/// isRevival blocks repeated calls until HidePopup clears it. Without enough diamonds, the
	/// popup just closes.
	/// </summary>
	public void Revival()
	{
		if (isRevival)
			return;

		isRevival = true;
		StopCoroutine ("CheckTimer");

		if (NewGameManager.Instance != null && CashManager.GameDiamond >= nPrice) {
			CashManager.GameDiamond -= nPrice;
			NewGameManager.Instance.Revival ();
		}
		HidePopup ();
	}

	public IEnumerator CheckTimer()
	{
		while (TimerSprite.fillAmount > 0) {
			// Example: with WaitTime 3 at 60 frames per second, each frame removes 1/180, so the
			// popup closes after about 180 frames.
			TimerSprite.fillAmount -= Time.deltaTime / WaitTime;
			yield return null;
		}

		HidePopup ();

		yield return null;
	}

	public void HidePopup()
	{
		gameObject.SetActive (false);
		isRevival = false;
	}
}
