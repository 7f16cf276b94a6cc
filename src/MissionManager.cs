/*
 * Keeps the mission lists and counters in one instance that survives scene loads, and turns the
 * total missions into a byte array and back so their state can be stored or sent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The daily, weekly and total missions and their counters. The total missions' state travels as
/// 15 bytes, one a mission: bit 0 complete, bit 1 reward taken.
/// </summary>
public class MissionManager : MonoBehaviour
{
	private static MissionManager instance;
	public static MissionManager Instance { get { return instance; } }

	public const int TOTAL_MISSION_SIZE = 15;

	public List<Mission> m_listDaily = new List<Mission>();
	public List<Mission> m_listWeekly = new List<Mission>();
	public List<Mission> m_listTotal = new List<Mission>();

	public int m_nDayPlayCount;
	public int m_nDaySendWing;
	public int m_nDayVisitFriend;
	public int m_nWeekPlayCount;
	public int m_nWeekSendWing;
	public int m_nWeekVisitFirend;
	public int m_nWeekKillEnemy;

	public DailyManager _DailyManager = new DailyManager();

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public byte[] GetTotalMissionInfo()
	{
		byte[] data = new byte[TOTAL_MISSION_SIZE];
		// The array always has 15 bytes. Missions past the fifteenth are left out, and with fewer
		// missions the spare bytes stay 0. A mission that is complete with its reward taken gives
		// 1 | 2 = 3.
		for (int i = 0; i < data.Length && i < m_listTotal.Count; i++)
			data[i] = (byte)((m_listTotal[i]._bComplete ? 1 : 0) | (m_listTotal[i]._bGetReward ? 2 : 0));
		return data;
	}

	public void SetTotalMissionInfo(byte[] _data)
	{
		// The loop stops at the shorter of the array and the list, so a short array leaves later
		// missions unchanged. Bits above the lowest two are ignored.
		for (int i = 0; i < _data.Length && i < m_listTotal.Count; i++)
		{
			m_listTotal[i]._bComplete = (_data[i] & 1) != 0;
			m_listTotal[i]._bGetReward = (_data[i] & 2) != 0;
		}
	}
}
