using UnityEngine;

/// <summary>
/// One special map's details (its name and the plays left today) with its start button: the
/// server takes the wings (a refusal leaves the popup open), and on its answer the game scene loads
/// to play that map.
/// </summary>
public class TanMapInfoPopup : MonoBehaviour
{
	public UILabel m_uiTitle;
	public UILabel m_uiRemain;
	public ushort m_sNeedWing = 1;

	private int m_nIndex;

	public bool isEnabled
	{
		get { return gameObject.activeSelf; }
	}

	/// <summary>
	/// The second argument is not used (the callers give null).
	/// </summary>
	public void ShowWithInit(int _nIndex, Object _caller)
	{
		m_nIndex = _nIndex;
		m_uiTitle.text = Localization.instance.Get("TanMap_Title_" + _nIndex);
		SpecialMapInfo _map = MapManager.Instance.GetSpecialMap(_nIndex);
		m_uiRemain.text = _map != null ? _map.getRemainCount.ToString() : "0";
		gameObject.SetActive(true);
	}

	public void StartGame()
	{
		SpecialMapInfo _map = MapManager.Instance.GetSpecialMap(m_nIndex);
		if (_map == null || _map.getRemainCount <= 0)
			return;
		LoginManager.Instance.ShmupGameStart(m_sNeedWing, delegate
		{
			gameObject.SetActive(false);
			NewGameManager.g_nStageNum = m_nIndex;
			MainMenu.Instance.GameStartComplete();
		});
	}
}
