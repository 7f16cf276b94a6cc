using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the player's currencies and cards, keeps their labels up to date and shows the shop's
/// confirmation popups.
/// </summary>
public class CashManager : MonoBehaviour
{
	private static CashManager instance;
	public static CashManager Instance { get { return instance; } }

	public static int GameDiamond { get; set; }
	public static int GameCoin { get; set; }
	public static int GameEnchant { get; set; }

	// Card counts by card type: 0 random, 1 body, 2 wing, 3 option, 4-7 the same for the A cards.
	private static int[] s_Cards = new int[8];
	public static int RandomCard { get { return s_Cards[0]; } set { s_Cards[0] = value; } }
	public static int BodyCard { get { return s_Cards[1]; } set { s_Cards[1] = value; } }
	public static int WingCard { get { return s_Cards[2]; } set { s_Cards[2] = value; } }
	public static int OptionCard { get { return s_Cards[3]; } set { s_Cards[3] = value; } }
	public static int RandomCardA { get { return s_Cards[4]; } set { s_Cards[4] = value; } }
	public static int BodyCardA { get { return s_Cards[5]; } set { s_Cards[5] = value; } }
	public static int WingCardA { get { return s_Cards[6]; } set { s_Cards[6] = value; } }
	public static int OptionCardA { get { return s_Cards[7]; } set { s_Cards[7] = value; } }

	public UILabel m_uiDiamondLabel;
	public UILabel m_uiCoinLabel;
	public UILabel m_uiEnchantLabel;

	// The open cash shop; it is told when the no-ads button must change.
	public GameObject m_objCashPopup;
	// What the shop tabs open when no cash shop is open (a CashPopup window), under m_objPopupRoot.
	public GameObject m_CashPopupPrefab;

	// Popups open under this object.
	public GameObject m_objPopupRoot;
	public List<MyErrorPopupInfo> m_Popups = MyErrorPopupInfo.Table("INAPP_EVENT", "MAX_COUNT", "LIMIT_COUNT", "PURCHASE_COIN", "PURCHASE_ENCHANT",
		"PURCHASE_CARD", "PURCHASE_CARD_OK", "PURCHASE_DIA", "NOT_ENOUGH_DIAMOND", "NOT_ENOUGH_COIN");

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		UpdateDiamondLabel(true);
		UpdateCoinLabel(true);
		UpdateEnchantLabel(true);
	}

	public void UpdateDiamondLabel(bool _bUpdate)
	{
		if (m_uiDiamondLabel != null)
			m_uiDiamondLabel.text = GameDiamond.ToString();
	}

	public void UpdateCoinLabel(bool _bUpdate)
	{
		if (m_uiCoinLabel != null)
			m_uiCoinLabel.text = GameCoin.ToString();
	}

	public void UpdateEnchantLabel(bool _bUpdate)
	{
		if (m_uiEnchantLabel != null)
			m_uiEnchantLabel.text = GameEnchant.ToString();
	}

	public void UpdateNoADButton()
	{
		if (m_objCashPopup != null)
			m_objCashPopup.BroadcastMessage("UpdateNoADButton", SendMessageOptions.DontRequireReceiver);
	}

	// A shortfall is told in a popup; closing it ends the purchase the shop started.
	public bool CheckDiamond(int _nCount)
	{
		if (GameDiamond >= _nCount)
			return true;
		ShowPopup("NOT_ENOUGH_DIAMOND", null, PurchaseEnd, PurchaseEnd);
		return false;
	}

	public bool CheckCoin(int _nCount)
	{
		if (GameCoin >= _nCount)
			return true;
		ShowPopup("NOT_ENOUGH_COIN", null, PurchaseEnd, PurchaseEnd);
		return false;
	}

	void PurchaseEnd()
	{
		CashPopup.isPurchasing = false;
	}

	public void ShowTicketShop(float _x) { ShowShop(_x); }
	public void ShowCoinShop(float _x) { ShowShop(_x); }
	public void ShowDiamondShop(float _x) { ShowShop(_x); }
	public void ShowEnchantShop(float _x) { ShowShop(_x); }
	public void ShowCardShop(float _x) { ShowShop(_x); }

	// Opens the cash shop (made from the prefab if none is open) with its panel moved to the tab at _x.
	void ShowShop(float _x)
	{
		if (m_objCashPopup == null)
			m_objCashPopup = NGUITools.AddChild(m_objPopupRoot, m_CashPopupPrefab);
		m_objCashPopup.SetActive(true);
		m_objCashPopup.GetComponentInChildren<CashPopup>().MovePanel(_x);
	}

	public void EarnDiamond(int _nCount)
	{
		GameDiamond += _nCount;
		UpdateDiamondLabel(true);
	}

	public bool SpendDiamond(int _nCount)
	{
		if (GameDiamond < _nCount)
			return false;
		GameDiamond -= _nCount;
		UpdateDiamondLabel(true);
		return true;
	}

	public void EarnCoin(int _nCount)
	{
		GameCoin += _nCount;
		UpdateCoinLabel(true);
	}

	public bool SpendCoin(int _nCount)
	{
		if (GameCoin < _nCount)
			return false;
		GameCoin -= _nCount;
		UpdateCoinLabel(true);
		return true;
	}

	public void EarnEnchant(int _nCount)
	{
		GameEnchant += _nCount;
		UpdateEnchantLabel(true);
	}

	public void EarnCard(int _nType, int _nCount)
	{
		s_Cards[_nType] += _nCount;
	}

	public int GetCardCount(int _nType)
	{
		return s_Cards[_nType];
	}

	public ushort[] GetAllCardCount()
	{
		return System.Array.ConvertAll(s_Cards, count => (ushort)count);
	}

	public static void SetAllCardCount(ushort[] _counts)
	{
		for (int i = 0; i < s_Cards.Length && i < _counts.Length; i++)
			s_Cards[i] = _counts[i];
	}

	public void ShowPopup(string _code, string[] _strContents, MyPopupDialog.delegateDialogResult _ok, MyPopupDialog.delegateDialogResult _cancel)
	{
		MyErrorPopupInfo _find = m_Popups.Find(pop => pop.ErrorCode.Equals(_code));
		if (_find == null)
			return;
		MyPopupDialog _pop = _find.SetInfo(m_objPopupRoot, _ok, _cancel);
		if (_strContents != null)
			_pop.SetPrefixes(_strContents);
	}
}
