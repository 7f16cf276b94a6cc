using UnityEngine;

/// <summary>
/// Tells why a special map cannot be played: 0 its map is not open yet, 1 the special-map limit is
/// not reached yet, 2 the map is not there yet. The text is the key TanMap_Lock_ and the reason.
/// </summary>
public class TanMapLockPopup : MonoBehaviour
{
	public UILabel m_uiText;

	public void ShowWithInit(int _nReason, int _nIndex)
	{
		m_uiText.text = Localization.instance.Get("TanMap_Lock_" + _nReason);
		gameObject.SetActive(true);
	}
}
