/*
 * Buys m_nCoins game coins for m_nPrice diamonds. A click checks the diamond balance and the coin
 * cap, then shows a confirm popup. OK sends the new ruby and gold totals to the server through
 * LoginManager. The server's callback, Result, then applies the change locally.
 * CashPopup.isPurchasing is set true on click, and PurchaseCancel or Result clears it.
 */
using UnityEngine;

public class CoinButton : MonoBehaviour
{
	public int m_nCoins = 1;

	public int m_nPrice = 5;

	private void OnClick()
	{
		if (CashManager.Instance != null)
		{
			CashPopup.isPurchasing = true;
			if (CashManager.Instance.CheckDiamond(this.m_nPrice))
			{
				// The coin count is already at the int ceiling, so both popup buttons only cancel.
				if (CashManager.GameCoin >= int.MaxValue)
				{
					CashManager.Instance.ShowPopup("MAX_COUNT", null, new MyPopupDialog.delegateDialogResult(this.PurchaseCancel), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
				}
				else if (this.m_nCoins > 1 && (long)CashManager.GameCoin + this.m_nCoins > int.MaxValue)
				{
					// The popup offers only what still fits: with 2,147,483,640 coins the text is
					// "7". The sum above is taken as long so it cannot wrap, and m_nCoins of 1
					// never lands here because the cap check already covers it.
					string text = (int.MaxValue - CashManager.GameCoin).ToString();
					CashManager.Instance.ShowPopup("LIMIT_COUNT", new string[]
					{
						text
					}, new MyPopupDialog.delegateDialogResult(this.OnPurchaseOk), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
				}
				else
				{
					CashManager.Instance.ShowPopup("PURCHASE_COIN", new string[]
					{
						this.m_nPrice.ToString(),
						this.m_nCoins.ToString()
					}, new MyPopupDialog.delegateDialogResult(this.OnPurchaseOk), new MyPopupDialog.delegateDialogResult(this.PurchaseCancel));
				}
			}
		}
	}

	public void OnPurchaseOk()
	{
		if (LoginManager.Instance != null)
		{
			ushort r = LoginManager.Instance.setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond - this.m_nPrice));
			// Sends absolute totals, not deltas. Min clamps the gain so that GameCoin plus the
			// grant never passes int.MaxValue.
			uint g = LoginManager.Instance.setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin + System.Math.Min(this.m_nCoins, int.MaxValue - CashManager.GameCoin)));
			LoginManager.Instance.SetRG(r, g, new LoginManager.ReceiveCallback(this.Result));
		}
	}

	public void PurchaseCancel()
	{
		CashPopup.isPurchasing = false;
	}

	public void Result()
	{
		CashPopup.isPurchasing = false;
		// Local balances change only after the server answers, and coins are added only if
		// SpendDiamond succeeds.
		if (CashManager.Instance.SpendDiamond(this.m_nPrice))
		{
			CashManager.Instance.EarnCoin(System.Math.Min(this.m_nCoins, int.MaxValue - CashManager.GameCoin));
		}
	}
}
