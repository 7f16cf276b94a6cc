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
}
