/*
 * Shows one notice, held in static fields, in a popup. The text is split on ';' into label text
 * and an optional link that the detail button opens. OK reports the "Notice" popup to StartManager
 * and hides this object. DoNotShow first saves g_nNumber under the "MyNotice" preference key.
 */
using UnityEngine;

public class MyNotice : MonoBehaviour {

	static public string g_strContents = string.Empty;
	static public int g_nNumber = 0;

	public UILabel m_uiLabel;
	public UIButton m_DetailButton;

	string m_strContent = string.Empty;
	string m_strURL = string.Empty;

	public void Start()
	{
		GetNotice ();
	}

	public void GetNotice()
	{
		// With no ';' the whole string becomes the label and the detail button is hidden.
		string[] str = g_strContents.Split(';');
		if (str != null)
		{
			if (str.Length > 1)
			{
				m_strContent = str[0];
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
		if (StartManager.Instance != null)
		{
			StartManager.Instance.CheckPopup("Notice");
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
		PlayerPrefs.SetInt ("MyNotice", g_nNumber);
		PlayerPrefs.Save ();

		OK();
	}
}
