/// <summary>
/// The player's play records.
/// </summary>
[System.Serializable]
public class RecordInfo
{
	public int _nMaxDistance;
	public int _nMaxScore;
	public int _nTotalDistance;
	public int _nTotalGameCount;

	/// <summary>
	/// Sets all four records to zero, so the best and total values are lost along with the counts.
	/// </summary>
	public void Reset()
	{
		_nMaxDistance = 0;
		_nMaxScore = 0;
		_nTotalDistance = 0;
		_nTotalGameCount = 0;
	}
}
