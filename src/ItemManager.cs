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
}
