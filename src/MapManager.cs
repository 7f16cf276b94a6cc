using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The maps (open, boss cleared, records) and the special maps with their play counts.
/// </summary>
public class MapManager : MonoBehaviour
{
	private static MapManager instance;
	public static MapManager Instance { get { return instance; } }

	public List<MapInfo> m_Maps = new List<MapInfo>();
	public List<SpecialMapInfo> m_SpecialMaps = new List<SpecialMapInfo>();
	public bool[] m_bBossState = new bool[0];
	public int m_nLimitTanMap;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// The best scores SaveMapInfo kept on the device.
	void Start()
	{
		for (int i = 0; i < m_SpecialMaps.Count; i++)
			m_SpecialMaps[i].HighScore = PlayerPrefs.GetInt("MapHighScore_" + i, m_SpecialMaps[i].HighScore);
	}

	/// <summary>
	/// The special maps open once the map m_nLimitTanMap is open (a negative value sets no limit).
	/// </summary>
	public bool CheckLimitTan()
	{
		return m_nLimitTanMap < 0 || (m_nLimitTanMap < m_Maps.Count && m_Maps[m_nLimitTanMap]._bOpen);
	}

	/// <summary>
	/// Keeps every special map's best score on the device.
	/// </summary>
	public static void SaveMapInfo()
	{
		if (instance == null)
			return;
		for (int i = 0; i < instance.m_SpecialMaps.Count; i++)
			PlayerPrefs.SetInt("MapHighScore_" + i, instance.m_SpecialMaps[i].HighScore);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The special map at the index, or null when there is none.
	/// </summary>
	public SpecialMapInfo GetSpecialMap(int _nIndex)
	{
		if (_nIndex < 0 || _nIndex >= m_SpecialMaps.Count)
			return null;
		return m_SpecialMaps[_nIndex];
	}
}
