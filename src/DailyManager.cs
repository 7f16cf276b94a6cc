/// <summary>
/// Today's counters of the daily missions and the daily mission state the server keeps (2 bytes).
/// </summary>
public class DailyManager
{
	public int PlayCount;
	public int SendWing;
	public int GiftBox;
	public int Distance;
	public int Meteo;
	public int Enemy;
	public int Boss;
	public int Enchant;
	public int Combo;
	public int Dice;
	public short MissionStatus;

	public void MissionUpdate(byte[] _data)
	{
		MissionStatus = System.BitConverter.ToInt16(_data, 0);
	}
}
