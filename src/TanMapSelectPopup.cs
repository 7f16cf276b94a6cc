using UnityEngine;

/// <summary>
/// The dungeon picker of one map: its two special-map buttons (male 2*map, female 2*map+1).
/// </summary>
public class TanMapSelectPopup : MonoBehaviour
{
	public TanMapButton[] m_Buttons;

	public void ShowWithInit(int _nMapIndex, StartButtons _caller)
	{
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
}
