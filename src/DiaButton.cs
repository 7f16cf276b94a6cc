/*
 * An in-app purchase button for one item code. Start looks the code up in LoginManager's in-app
 * list to fill the price label and value text, then ButtonUpdate greys out the no-ad item when the
 * banner setting is off. A click, gated by CashManager.CheckDiamond(0), either starts the store
 * purchase at once or first shows a confirm popup whose OK calls Result.
 */
using System;
using UnityEngine;

public class DiaButton : MonoBehaviour
{
	public eItemCode _Code;

	public UILabel m_uiPriceLabel;

	private InAppInfo _info;

	private string _strPrice = "0.99 $";

	private string _strValue = "0";

	public bool m_bShowPurchasePopup = true;

	public bool m_bNoADItemType;

	public UISprite CashImage;

	public UILabel CashCount;

	public UISprite CashPrice;

	public UIButton buttonNoAD;

	private bool isAvailable;

	private void Start()
	{
		if (LoginManager.Instance != null)
		{
			// Find returns null when the code is not listed; the price and value then keep their
			// defaults.
			this._info = LoginManager.Instance.m_InAppList.Find((InAppInfo a) => a._ItemCode == this._Code);
			if (this._info != null)
			{
				this._strPrice = LoginManager.Instance.GetPriceWithItem(this._info);
				if (this.m_uiPriceLabel != null)
				{
					this.m_uiPriceLabel.text = this._strPrice;
				}
				this._strValue = this._info._ItemValue.ToString();
			}
		}
		this.ButtonUpdate();
	}

	private void OnClick()
	{
		if (CashManager.Instance != null && CashManager.Instance.CheckDiamond(0))
		{
			if (!this.m_bShowPurchasePopup)
			{
				Debug.LogError("NoAD Purchase");
				LoginManager.Instance.PurchaseItem(this._Code, null);
			}
			else
			{
				CashManager.Instance.ShowPopup("PURCHASE_DIA", new string[]
				{
					Localization.instance.Get(this._strValue),
					Localization.instance.Get(this._strPrice)
				}, new MyPopupDialog.delegateDialogResult(this.Result), null);
			}
		}
	}

	public void OnPurchaseOk()
	{
	}

	public void ButtonUpdate()
	{
		if (this.m_bNoADItemType)
		{
			// The no-ad item stays enabled only while isShowBanner is 1 or more; a missing key
			// reads as 0 and disables it.
			int nShowBanner = PlayerPrefs.GetInt("isShowBanner");
			Debug.LogError("nShowBanner:" + nShowBanner);
			if (nShowBanner >= 1)
			{
				this.isAvailable = true;
			}
			else
			{
				this.isAvailable = false;
			}
			if (this.buttonNoAD != null)
			{
				this.buttonNoAD.isEnabled = this.isAvailable;
			}
			if (this.CashImage != null)
			{
				if (!this.isAvailable)
				{
					this.CashImage.color = Color.gray;
					this.CashImage.alpha = 0.5f;
					this.CashCount.color = Color.gray;
					this.CashCount.alpha = 0.5f;
					this.CashPrice.color = Color.gray;
					this.CashPrice.alpha = 0.5f;
				}
			}
		}
	}

	public void Result()
	{
		if (LoginManager.Instance != null)
		{
			LoginManager.Instance.PurchaseItem(this._Code, null);
		}
	}
}
