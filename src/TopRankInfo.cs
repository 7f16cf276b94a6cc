/// <summary>
/// One row of the total rank. GetString and SetData turn it into one line of text and back.
/// </summary>
public class TopRankInfo
{
	public string _strID;
	public uint _nScore;
	public string _strNickName;
	public string _strImageURL;
	public short _sShow;

	public string GetString()
	{
		return string.Join(";", _strID, _nScore, _strNickName, _strImageURL, _sShow);
	}

	public void SetData(string _data)
	{
		string[] parts = _data.Split(';');
		_strID = parts[0];
		_nScore = uint.Parse(parts[1]);
		_strNickName = parts[2];
		_strImageURL = parts[3];
		_sShow = short.Parse(parts[4]);
	}
}
