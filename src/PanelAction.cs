/*
 * Slides its GameObject between a show and a hide local position with an NGUI TweenPosition, and
 * sets m_bActionEnd when each slide finishes so callers can poll GetActionEnd. With m_bHide set,
 * the object is activated before showing and deactivated after hiding. The ping-pong variants
 * queue the opposite slide once, m_dwDuration seconds after the first one ends.
 */
using UnityEngine;

public class PanelAction : MonoBehaviour
{
	public Vector3 m_vShowPosition;

	public Vector3 m_vHidePosition;

	public float m_dwDuration = 1f;

	public bool m_bHide;

	private Vector3 m_vOrigin;

	private bool m_bActionEnd;

	private TweenPosition _tween;

	private bool m_bPingpong;

	private void Start()
	{
		Debug.Log(base.transform.localPosition);
	}

	public bool GetActionEnd
	{
		get
		{
			return m_bActionEnd;
		}
	}

	public void ShowPanelWithPingpong()
	{
		m_bPingpong = true;
		ShowPanel();
	}

	public void HidePanelWithPingpong()
	{
		m_bPingpong = true;
		HidePanel();
	}

	public void ShowPanel()
	{
		if (m_bHide)
		{
			base.gameObject.SetActive(true);
		}
		m_bActionEnd = false;
		Debug.Log("Show " + base.gameObject.name + " panel!!");
		_tween = TweenPosition.Begin(base.gameObject, m_dwDuration, m_vShowPosition);
		_tween.eventReceiver = base.gameObject;
		_tween.callWhenFinished = "ShowEndAction";
	}

	public void HidePanel()
	{
		m_bActionEnd = false;
		Debug.Log("Hide " + base.gameObject.name + " panel!!");
		_tween = TweenPosition.Begin(base.gameObject, m_dwDuration, m_vHidePosition);
		_tween.eventReceiver = base.gameObject;
		_tween.callWhenFinished = "HideEndAction";
	}

	public void ShowEndAction()
	{
		m_bActionEnd = true;
		if (m_bPingpong)
		{
			// Invoke by name waits as long as the tween lasted. The flag is cleared so the return
			// slide does not bounce back again.
			Invoke("HidePanel", m_dwDuration);
			m_bPingpong = false;
		}
	}

	public void HideEndAction()
	{
		m_bActionEnd = true;
		if (m_bHide)
		{
			base.gameObject.SetActive(false);
		}
		if (m_bPingpong)
		{
			Invoke("ShowPanel", m_dwDuration);
			m_bPingpong = false;
		}
	}
}
