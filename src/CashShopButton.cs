/*
 * Opens one of the cash shop screens on click. The m_eType set on the component picks which
 * CashManager call runs, and each shop call gets its own fixed float argument. A value outside the
 * enum opens nothing.
 */
using UnityEngine;

public class CashShopButton : MonoBehaviour
{
	public enum eShopType
	{
		Ticket,
		Coin,
		Diamond,
		Enchant,
		Card
	}

	public CashShopButton.eShopType m_eType;

	private void OnClick()
	{
		switch (this.m_eType)
		{
		case CashShopButton.eShopType.Ticket:
			CashManager.Instance.ShowTicketShop(0f);
			break;
		case CashShopButton.eShopType.Coin:
			CashManager.Instance.ShowCoinShop(-1560f);
			break;
		case CashShopButton.eShopType.Diamond:
			CashManager.Instance.ShowDiamondShop(-2600f);
			break;
		case CashShopButton.eShopType.Enchant:
			CashManager.Instance.ShowEnchantShop(-780f);
			break;
		case CashShopButton.eShopType.Card:
			CashManager.Instance.ShowCardShop(-1560f);
			break;
		}
	}
}
