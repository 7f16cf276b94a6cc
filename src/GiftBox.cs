using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The gift box: the gifts friends sent (GiftManager's list, asked of the server each time the box
/// opens), taken one at a time or all at once. A taken gift is added to the player's goods.
/// </summary>
public class GiftBox : MonoBehaviour
{
	public UILabel m_uiList;

	void OnEnable()
	{
		LoginManager.Instance.CheckGiftBox(ShowList);
	}

	void ShowList()
	{
		string text = string.Empty;
		foreach (_GIFT_INFO gift in GiftManager.Instance.MyGiftList)
			text += string.Format(Localization.instance.Get("GIFT_LINE"), gift.m_strFriendID.Trim('\0'), Localization.instance.Get("GIFT_TYPE_" + gift.m_sGiftType), gift.m_sGiftNum) + "\n";
		m_uiList.text = text;
	}

	public void ReceiveOne(int _nIndex)
	{
		_GIFT_INFO gift = GiftManager.Instance.MyGiftList[_nIndex];
		LoginManager.Instance.ReceiveItem(gift, delegate { Take(new List<_GIFT_INFO> { gift }); });
	}

	public void ReceiveAll()
	{
		List<_GIFT_INFO> gifts = new List<_GIFT_INFO>(GiftManager.Instance.MyGiftList);
		LoginManager.Instance.ReceiveItem((ushort)gifts.Count, delegate { Take(gifts); });
	}

	void Take(List<_GIFT_INFO> _gifts)
	{
		foreach (_GIFT_INFO gift in _gifts)
		{
			LoginManager.AddItem(gift.m_sGiftType, gift.m_sGiftNum);
			GiftManager.Instance.MyGiftList.Remove(gift);
		}
		ShowList();
	}
}
