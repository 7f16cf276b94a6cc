using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's play items (at most five, as the protocol carries them) and the ones chosen for the next game.
/// </summary>
public class ItemManager : MonoBehaviour
{
	private static ItemManager instance;
	public static ItemManager Instance { get { return instance; } }

	public EffectItem[] items = new EffectItem[0];
	public List<EffectItem> SelectedItem = new List<EffectItem>();

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public EffectItem GetItemInfo(eItemType _type)
	{
		return System.Array.Find(items, item => item._type == _type);
	}

	public bool SelectedCheck(int _nIndex)
	{
		return SelectedItem.Contains(items[_nIndex]);
	}

	/// <summary>
	/// Uses one of the item; false when there is none left.
	/// </summary>
	public bool UseItem(EffectItem _item)
	{
		if (_item == null || _item.value <= 0)
			return false;
		_item.value--;
		return true;
	}

	/// <summary>
	/// Chooses the item for the next game; only one special skill can be chosen (ReplaceItem swaps it).
	/// </summary>
	public void SelectItem(int _nIndex)
	{
		EffectItem _item = items[_nIndex];
		if (SelectedItem.Contains(_item) || (_item._type == eItemType.SpecialSkill && SelectedItem.Exists(a => a._type == eItemType.SpecialSkill)))
			return;
		_item._isUsed = true;
		SelectedItem.Add(_item);
	}

	public void ReplaceItem(int _nIndex)
	{
		foreach (EffectItem _old in SelectedItem.FindAll(a => a._type == items[_nIndex]._type))
		{
			_old._isUsed = false;
			SelectedItem.Remove(_old);
		}
		SelectItem(_nIndex);
	}

	/// <summary>
	/// Buys one of the item for its price in gold; the new counts and gold are saved on the server.
	/// </summary>
	public void PurchaseItem(int _nIndex)
	{
		if (CashManager.Instance.CheckCoin(items[_nIndex]._price) && CashManager.Instance.SpendCoin(items[_nIndex]._price))
			AddItem(_nIndex);
	}

	/// <summary>
	/// One of the item, given after a rewarded ad.
	/// </summary>
	public void PurchaseItemAD(int _nIndex)
	{
		AddItem(_nIndex);
	}

	void AddItem(int _nIndex)
	{
		items[_nIndex].value++;
		ushort[] _counts = System.Array.ConvertAll(items, a => (ushort)a.value);
		LoginManager.Instance.BuyItem(_counts, MyUtils.ChangeSHORT(CashManager.GameDiamond), MyUtils.ChangeINT(CashManager.GameCoin), null);
	}
}
