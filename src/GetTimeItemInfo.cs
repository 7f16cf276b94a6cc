/*
 * Tracks one timed item: a stack count, a countdown that restarts on each use, and a radial sprite
 * showing the fraction of time left. AddItemCount and UsedItemCount change the count and its
 * label. When m_objItemList is set, the slot registers with that GetItemList, which shows and
 * hides it; otherwise the slot activates and deactivates its own object.
 */
using UnityEngine;

public class GetTimeItemInfo : MonoBehaviour {
	public GameObject m_objItemList;
	public GameObject m_objCountLabel;

	public UISprite m_RoundSprite;

	private int m_nItemCount;

	private float m_dwDuration;
	private float m_dwSetDuration;

	private bool m_bUsed;

	public int GetItemCount()
	{
		return m_nItemCount;
	}

	public int SetItemCount(int _count)
	{
		m_nItemCount = _count;
		return m_nItemCount;
	}

	public float GetDuration()
	{
		return m_dwDuration;
	}

	public void EndCount()
	{
	}

	public float SetDuration(float _time)
	{
		m_dwDuration = _time;
		return m_dwDuration;
	}
	
	private void Update()
	{
		if(m_bUsed && m_nItemCount > 0){	
			// Duration이 0이 되면 자동으로 아이템의 소모가 사라지는 반면 Item이 0이 되면 카운터를 초기화한다.
			if(m_dwDuration > 0.0f) {
				// Example: with a set duration of 5 s, after 2 s the fill is 3/5 = 0.6. Once the
				// countdown passes zero, m_bUsed stops the timer until UsedItemCount restarts it.
				m_dwDuration -= Time.deltaTime;
			} else {
				m_dwDuration = 0.0f;
				m_bUsed = false;
			}
			// m_dwSetDuration is zero after ResetCount, so fillAmount must not be computed until
			// AddItemCount sets it again.
			m_RoundSprite.fillAmount = m_dwDuration / m_dwSetDuration;
		}
	}
	
	public int AddItemCount(GameObject _objTarget, float _duration)
	{
		// Only the first item starts the timer; later additions raise the count and leave the
		// running countdown alone.
		if(m_nItemCount == 0) {
			m_nItemCount++;
			m_dwSetDuration = _duration;
			m_dwDuration = m_dwSetDuration;
			if( m_objItemList == null)
				gameObject.SetActive(true);
			m_bUsed = true;
		} else {
			m_nItemCount++;
		}
		
		m_objCountLabel.GetComponent<UILabel>().text = m_nItemCount.ToString();
		// AddList runs on every addition, and its duplicate check keeps the slot in the list only
		// once.
		if( m_objItemList != null)
			m_objItemList.GetComponent<GetItemList>().AddList(gameObject);
		
		return m_nItemCount;
	}
	
	public int UsedItemCount()
	{
		m_nItemCount--;
		
		m_objCountLabel.GetComponent<UILabel>().text = m_nItemCount.ToString();
		// On the last item the duration is zeroed, so a GetItemList drops the slot on its next
		// Update.
		if(m_nItemCount <= 0) {
			m_dwDuration = 0.0f;
			
			if( m_objItemList == null) //마지막 아이템 사용시 끊어버림.
				gameObject.SetActive(false);
		}
		else{
			m_bUsed = true;
			m_dwDuration = m_dwSetDuration;
		}
		
		return m_nItemCount;
	}
	
	public void ResetCount()
	{
		m_bUsed = false;
		m_nItemCount = 0;
		m_dwDuration = 0.0f;
		m_dwSetDuration = 0.0f;
		
		if( m_objItemList == null)
			gameObject.SetActive(false);
	}
}
