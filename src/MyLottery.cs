using UnityEngine;

/// <summary>
/// One lottery window opened by MyLotteryList; when the player closes it, it tells the list, which
/// opens the next one or closes.
/// </summary>
public class MyLottery : MonoBehaviour
{
	private MyLotteryList m_List;

	public void Init(int _nCardType, int _nSlot, GameObject _objTarget, MyLotteryList _list)
	{
		m_List = _list;
	}

	private void OnClick()
	{
		m_List.Complete();
		Destroy(gameObject);
	}
}
