/*
 * Hides a popup in two chained scale tweens. After m_dwDelay the parent scales to m_vHideScale_00,
 * and the end of that tween calls HidePanelEnd. HidePanelEnd scales the parent to m_vHideScale_01,
 * and the end of that tween destroys this object.
 */
using UnityEngine;

public class SuperNitroPanel : MonoBehaviour
{
	public GameObject m_objPopParent;
	
	public Vector3 m_vHideScale_00;
	public Vector3 m_vHideScale_01;
	
	public float m_dwDelay = 1.0f;
	
	public UITweener.Method eHideType_00 = UITweener.Method.EaseOut;
	public float m_dwHideSpeed_00 = 0.2f;
	public UITweener.Method eHideType_01 = UITweener.Method.EaseOut;
	public float m_dwHideSpeed_01 = 0.2f;
	
	private void HideStart()
	{
		Invoke("HidePanel", m_dwDelay);
	}
	
	private void HidePanel()
	{
		TweenScale _tween = TweenScale.Begin(m_objPopParent, m_dwHideSpeed_00, m_vHideScale_00);
		_tween.method = eHideType_00;
		_tween.eventReceiver = gameObject;
		// The tween calls these methods by name on eventReceiver, so renaming HidePanelEnd or
		// DestroySelf breaks the chain.
		_tween.callWhenFinished = "HidePanelEnd";
	}
	
	private void HidePanelEnd()
	{
		TweenScale _tween = TweenScale.Begin(m_objPopParent, m_dwHideSpeed_01, m_vHideScale_01);
		_tween.method = eHideType_01;
		_tween.eventReceiver = gameObject;
		_tween.callWhenFinished = "DestroySelf";
	}
	
	private void DestroySelf()
	{
		Destroy(gameObject);
	}
}
