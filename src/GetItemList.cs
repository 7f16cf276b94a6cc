/*
 * Keeps an ordered list of item slots. Each frame it shows every slot that still holds items, at
 * the position for its list index. It hides and drops a slot once both its count and its duration
 * reach zero, so the slots after it shift up one position.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetItemList : MonoBehaviour {
	public GameObject[] m_objTest;
	private List<GameObject> m_ListOrder = new List<GameObject>();
	
	public Vector3[] m_vPosition;

	void Start () {
		
	}
	
	void Update () {
		if(m_ListOrder.Count > 0) {
			foreach(GameObject temp in m_ListOrder) {
				if(temp.GetComponent<GetTimeItemInfo>().GetItemCount() > 0) {		
					// m_vPosition needs an entry for every list index; for example, a third slot
					// reads m_vPosition[2].
					temp.transform.localPosition = m_vPosition[m_ListOrder.IndexOf(temp)];
					NGUITools.SetActive(temp, true);
					if(temp.GetComponent<GetTimeItemInfo>().GetDuration() <= 0.0f) {
						Debug.Log(temp.GetComponent<GetTimeItemInfo>().GetItemCount());
					}
				} else {
					if(temp.GetComponent<GetTimeItemInfo>().GetDuration() <= 0.0f) {
						NGUITools.SetActive(temp, false);
						// Removing during the foreach would break the enumerator, so the loop
						// stops here; at most one slot leaves the list per frame.
						m_ListOrder.Remove(temp); break;
					}
				}
			}
		}
	}

	public void AddList(GameObject _objListItem) {
		// 중복 리스트는 추가 할 수 없다.
		foreach(GameObject temp in m_ListOrder) {
			if(temp.Equals(_objListItem)) {
				Debug.Log("This object is already. -> " + _objListItem.name);
				return;
			}
		}

		m_ListOrder.Add(_objListItem);
		Debug.Log("List added complete. -> List count : " + m_ListOrder.Count);
	}
}
