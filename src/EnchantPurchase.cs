/*
 * Buys m_nEnchants enchants for m_nPrice rubies or gold, with m_ePayType choosing the currency. A
 * click checks the balance and the short cap on enchants, then shows a confirm popup. OK sends the
 * new currency and enchant totals to the server. The server's callback, Result, then spends the
 * currency and adds the enchants locally. CashPopup.isPurchasing marks a purchase in progress from
 * the click until PurchaseCancel or Result.
 */
using UnityEngine;

public class EnchantPurchase : MonoBehaviour
{
	public enum ePayType
	{
		Ruby,
		Gold
	}

	public MyPopupInfo m_PurchasePop;

	/// <summary>
	/// Gold is the default currency.
	/// </summary>
	public EnchantPurchase.ePayType m_ePayType = EnchantPurchase.ePayType.Gold;

	public int m_nEnchants = 1;

	public int m_nPrice = 5;

	private void OnClick()
	{
		if (CashManager.Instance != null)
		{
			CashPopup.isPurchasing = true;
			if (this.m_ePayType == EnchantPurchase.ePayType.Ruby)
			{
				if (CashManager.Instance.CheckDiamond(this.m_nPrice))
				{
					// The enchant count is capped at short.MaxValue; at the cap, both popup
					// buttons only cancel.
					if (CashManager.GameEnchant >= short.MaxValue)
					{
						CashManager.Instance.ShowPopup("MAX_COUNT", null, new MyPopupDialog.delegateDialogResult(this.PurchaseCancel), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
					}
					else if (this.m_nEnchants > 1 && CashManager.GameEnchant + this.m_nEnchants > short.MaxValue)
					{
						// Offers the room left: with 32,760 enchants the text is "7". The sum is
						// an int, so it cannot wrap.
						string text = (short.MaxValue - CashManager.GameEnchant).ToString();
						CashManager.Instance.ShowPopup("LIMIT_COUNT", new string[]
						{
							text
						}, new MyPopupDialog.delegateDialogResult(this.OnPurchaseOk), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
					}
					else
					{
						CashManager.Instance.ShowPopup("PURCHASE_ENCHANT", new string[]
						{
							this.m_nPrice.ToString(),
							this.m_nEnchants.ToString()
						}, new MyPopupDialog.delegateDialogResult(this.OnPurchaseOk), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
					}
				}
			}
			else if (this.m_ePayType == EnchantPurchase.ePayType.Gold && CashManager.Instance.CheckCoin(this.m_nPrice))
			{
				if (CashManager.GameEnchant >= short.MaxValue)
				{
					CashManager.Instance.ShowPopup("MAX_COUNT", null, new MyPopupDialog.delegateDialogResult(this.PurchaseCancel), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
				}
				else if (CashManager.GameEnchant + this.m_nEnchants > short.MaxValue)
				{
					// This gold branch has no m_nEnchants > 1 test; with a single enchant, the cap
					// check above already rules out passing the limit.
					string text = (short.MaxValue - CashManager.GameEnchant).ToString();
					CashManager.Instance.ShowPopup("LIMIT_COUNT", new string[]
					{
						text
					}, new MyPopupDialog.delegateDialogResult(this.OnPurchaseOk), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
				}
				else
				{
					CashManager.Instance.ShowPopup("PURCHASE_ENCHANT", new string[]
					{
						this.m_nPrice.ToString(),
						this.m_nEnchants.ToString()
					}, new MyPopupDialog.delegateDialogResult(this.OnPurchaseOk), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
				}
			}
		}
	}

	public void OnPurchaseOk()
	{
		if (LoginManager.Instance != null)
		{
			if (this.m_ePayType == EnchantPurchase.ePayType.Ruby)
			{
				ushort r = LoginManager.Instance.setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond - this.m_nPrice));
				// Sends absolute totals: the ruby balance after the price and the enchant count
				// after the grant.
				ushort enchant = MyUtils.ChangeSHORT(CashManager.GameEnchant + this.m_nEnchants);
				LoginManager.Instance.SetRB(r, enchant, new LoginManager.ReceiveCallback(this.Result));
			}
			else if (this.m_ePayType == EnchantPurchase.ePayType.Gold)
			{
				// The same for gold: the coin balance after the price and the enchant count after
				// the grant.
				uint g = LoginManager.Instance.setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin - this.m_nPrice));
				ushort enchant = MyUtils.ChangeSHORT(CashManager.GameEnchant + this.m_nEnchants);
				LoginManager.Instance.SetGB(g, enchant, new LoginManager.ReceiveCallback(this.Result));
			}
		}
	}

	public void PurchaseCancel()
	{
		CashPopup.isPurchasing = false;
	}

	public void Result()
	{
		CashPopup.isPurchasing = false;
		// Balances change only here, after the server answers, and enchants are granted only if
		// the spend succeeds.
		if (this.m_ePayType == EnchantPurchase.ePayType.Ruby)
		{
			if (CashManager.Instance.SpendDiamond(this.m_nPrice))
			{
				CashManager.Instance.EarnEnchant(this.m_nEnchants);
			}
		}
		else if (this.m_ePayType == EnchantPurchase.ePayType.Gold && CashManager.Instance.SpendCoin(this.m_nPrice))
		{
			CashManager.Instance.EarnEnchant(this.m_nEnchants);
		}
	}
}
