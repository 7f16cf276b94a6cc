using UnityEngine;

/// <summary>
/// Today's counters of the daily missions and the daily mission state the server keeps (2 bytes).
/// </summary>
public class DailyManager
{
	public int PlayCount, SendWing, GiftBox, Distance, Meteo, Enemy, Boss, Enchant, Combo, Dice;
	public short MissionStatus;

	public void MissionUpdate(byte[] _data)
	{
		MissionStatus = System.BitConverter.ToInt16(_data, 0);
	}
}
