using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shoot mode's game state: the stage, its score, gold and heart bonus, the dropped items, the
/// player's revival and the way home; whether an ad is showing and whether the assassin popup is
/// up (no pause while it is).
/// </summary>
public class NewGameManager : MonoBehaviour
{
	private static NewGameManager instance;
	public static NewGameManager Instance { get { return instance; } }

	public class StageInfo
	{
	}

	public bool m_bAdMode;
	public bool m_bAssassinePopupOn;

	public bool isShootBullet = true;
	public int m_nStageNum;
	public eTanStageType m_eStageType = eTanStageType.StageType_Default;
	public string m_strMapName = string.Empty;
	public MapInfo m_MapInfo;
	public GameObject m_objPlayer;
	public GameObject[] m_objRevivalSprite;

	public int m_nScore;
	public int m_nGold;
	public int m_nHeartBonus;

	public string m_strMainName = "Scene_home";

	public List<GameObject> Items { get; set; }

	// The stage the dungeon popup started (TanMapInfoPopup.StartGame); the game scene plays it under
	// the name the popup showed.
	public static int g_nStageNum;

	void Awake()
	{
		instance = this;
		m_nStageNum = g_nStageNum;
		m_strMapName = "TanMap_Title_" + g_nStageNum;
		if (MapManager.Instance != null)
			m_MapInfo = MapManager.Instance.GetSpecialMap(g_nStageNum);
	}

	public eTanStageType getStageType { get { return m_eStageType; } }
	public int GetScore { get { return m_nScore; } }
	public int GetGold { get { return m_nGold; } }
	public int GetHeartBonus { get { return m_nHeartBonus; } }
	public string GetMapName { get { return m_strMapName; } }
	public MapInfo GetMapInfo { get { return m_MapInfo; } }

	/// <summary>
	/// Brings the fallen player back and lets the shooting go on.
	/// </summary>
	public void Revival()
	{
		if (m_objPlayer != null)
			m_objPlayer.SetActive(true);

		isShootBullet = true;
	}

	public void MoveMain()
	{
		GlobalDefine.GameInit();
		Application.LoadLevelAsync(m_strMainName);
	}
}
