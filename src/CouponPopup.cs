using UnityEngine;

/// <summary>
/// The coupon box of the options screen: sends the typed code and, when the server accepts it,
/// adds its items to the player's goods and lists them; otherwise shows why (COUPON_RESULT_n).
/// </summary>
public class CouponPopup : MonoBehaviour
{
	public UIInput m_uiCode;
	public UILabel m_uiResult;

	void SendCoupon()
	{
		LoginManager.Instance.SendCoupon(m_uiCode.text, ShowResult);
	}

	void ShowResult(short _sResult, _COUPON_ITEM[] _items)
	{
		if (_sResult != 1)
		{
			m_uiResult.text = Localization.instance.Get("COUPON_RESULT_" + _sResult);
			return;
		}
		string text = string.Empty;
		foreach (_COUPON_ITEM item in _items)
		{
			LoginManager.AddItem(item.ItemCode, item.ItemCount);
			text += Localization.instance.Get("GIFT_TYPE_" + item.ItemCode) + " x" + item.ItemCount + "\n";
		}
		m_uiResult.text = text;
	}
}
