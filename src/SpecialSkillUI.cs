/*
 * Shows a skill banner. ShowSprite sets a localized sprite by index, plays the TweenPosition
 * forward and schedules HideSprite after m_dwHideDelay, restarting that timer on repeated calls.
 * HideSprite plays the tween back. EventEnd deactivates the object and resets the tween only while
 * m_bEvent is false.
 */
using UnityEngine;

public class SpecialSkillUI : MonoBehaviour {
	public string[] m_strSpriteNames;
	
	public bool m_bEvent;
	public float m_dwHideDelay = 2.0f;

	public void ShowSprite(int _id) {
		gameObject.SetActive(true);
		
		// An index beyond the array keeps the previous sprite.
		if(m_strSpriteNames != null && m_strSpriteNames.Length > _id) {
			GetComponent<UISprite>().spriteName = Localization.instance.Get(m_strSpriteNames[_id]);
		}
		
		if(GetComponent<TweenPosition>() != null) {
			GetComponent<TweenPosition>().Play(true);
		}
		
		m_bEvent = true;
		CancelInvoke("HideSprite");
		Invoke("HideSprite", m_dwHideDelay);
	}
	
	public void HideSprite() {
		if(GetComponent<TweenPosition>() != null) {
			GetComponent<TweenPosition>().Play(false);
		}
		
		m_bEvent = false;
	}
	
	public void EventEnd() {
		gameObject.SetActive(m_bEvent);
		
		if(!m_bEvent && GetComponent<TweenPosition>() != null) {
			GetComponent<TweenPosition>().Reset();
		}
	}
}
