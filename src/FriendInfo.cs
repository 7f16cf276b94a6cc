/// <summary>
/// One friend as the friend and rank lists show it.
/// </summary>
public class FriendInfo
{
	public string _strID;
	public string _strSubID;
	public string _strName;
	public string _strImageURL;
	public int score;
	public int _nTotalHighScore;
	public ushort _nMap;
	public short _isShow;
	public bool _bBlockedMessage;
	public bool _isSentWing;
	public bool _isVisit;
	public bool _isPlayer;
}
