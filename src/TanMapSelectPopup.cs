using UnityEngine;

/// <summary>
/// The dungeon picker of one map: its two special-map buttons (male 2*map, female 2*map+1).
/// Closing it refreshes the dungeon button that opened it.
/// </summary>
public class TanMapSelectPopup : MonoBehaviour
{
	public TanMapButton[] m_Buttons;

	private int m_nMapIndex;
	private StartButtons m_Caller;

	public void ShowWithInit(int _nMapIndex, StartButtons _caller)
	{
		m_nMapIndex = _nMapIndex;
		m_Caller = _caller;
		gameObject.SetActive(true);
		for (int i = 0; i < m_Buttons.Length; i++)
		{
			m_Buttons[i].Index = _nMapIndex * 2 + i;
			m_Buttons[i].ChangeMainSprite();
			m_Buttons[i].ChangeCountSprite();
			m_Buttons[i].ChangeStageSprite();
		}
		MainMenu.Instance.CheckPopup(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		MainMenu.Instance.CheckPopup(false);
		m_Caller.Init(m_nMapIndex);
	}
}
