using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's gift box as the server last sent it.
/// </summary>
public class GiftManager : MonoBehaviour
{
	private static GiftManager instance;
	public static GiftManager Instance { get { return instance; } }

	public List<_GIFT_INFO> MyGiftList = new List<_GIFT_INFO>();

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetGiftList(_GIFT_INFO[] _giftList)
	{
		MyGiftList.Clear();
		if (_giftList != null)
			MyGiftList.AddRange(_giftList);
	}
}
