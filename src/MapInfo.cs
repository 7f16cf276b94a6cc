using UnityEngine;

/// <summary>
/// One map's state and best records.
/// </summary>
[System.Serializable]
public class MapInfo
{
	public bool _bOpen;
	public bool _bBossClear;
	public int _nDistanceRecord;
	public int _nScoreRecord;
	public int _nTotalRecord;

	// Shooting-mode records: best score, play count and the star pieces the map gives.
	public int HighScore;
	public int PlayCount;
	public int EnchantCount;

	/// <summary>
	/// The star level kept under the key (0 when none).
	/// </summary>
	public int getLevel(string _key)
	{
		return PlayerPrefs.GetInt(_key, 0);
	}
}
