/*
 * Shows a shared static array of event entries in a popup, one at a time. Each entry's text is
 * split on ';' into label text and an optional link for the detail button. An entry whose first
 * part contains "none" in any case is skipped by advancing through OK. With no array, or once the
 * index passes the last entry, Close runs: it reports the "Event" popup to StartManager and hides
 * this object.
 */
using UnityEngine;

public class MyEvent : MonoBehaviour {

	static public _EVENT_INFO[] g_EventInfo;

	public UILabel m_uiLabel;
	public UIButton m_DetailButton;

	string m_strContent = string.Empty;
	string m_strURL = string.Empty;

	int m_nIndex = 0;

	public void Start()
	{
		GetEvent (m_nIndex);
	}

	public void GetEvent( int _index )
	{
		if( g_EventInfo == null )
		{
			Close ();
			return;
		}

		if (g_EventInfo.Length <= _index)
		{
			Close();
			return;
		}
			
		string[] str = g_EventInfo[_index].m_strEventContents.Split(';');
		if (str != null)
		{
			if (str.Length > 1)
			{
				m_strContent = str[0];

				if( m_strContent.ToLower().Contains(  "none" ) )
				{
					OK();
					return;
				}

				m_strURL = str[1];

				if (m_uiLabel != null)
				{
					m_uiLabel.text = m_strContent;
				}

				if (m_DetailButton != null)
				{
					m_DetailButton.gameObject.SetActive (true);
				}

			}
			else if (str.Length > 0)
			{
				m_strContent = str[0];

				if( m_strContent.ToLower().Contains(  "none" ) )
				{
					OK();
					return;
				}

				if (m_uiLabel != null)
				{
					m_uiLabel.text = m_strContent;
				}

				if (m_DetailButton != null)
				{
					m_DetailButton.gameObject.SetActive (false);
				}
			}
			
		}
	}

	public void OK()
	{
		m_nIndex++;
		GetEvent (m_nIndex);
	}

	public void Close()
	{
		if (StartManager.Instance != null)
		{
			StartManager.Instance.CheckPopup("Event");
		}
		gameObject.SetActive (false);
	}

	public void Detail()
	{
		if (!string.IsNullOrEmpty(m_strURL))
		{
			Application.OpenURL (m_strURL);
		}
	}

	public void DoNotShow ()
	{
		int number = 0;
		
		// Keeps the highest event number in the array, starting from 0, and stores it under the
		// "MyEvent" preference key before closing.
		for( int i =0; i < g_EventInfo.Length; i++ )
		{
			if( g_EventInfo[i].m_sEventNum > number )
			{
				number = g_EventInfo[i].m_sEventNum;
			}
		}
		
		PlayerPrefs.SetInt ("MyEvent", number);
		PlayerPrefs.Save ();
		
		Close();
	}
}
