/// <summary>
/// The player's profile as the server keeps it: "nickname;thumbnail URL;show (0/1)", sent and saved as Base64.
/// </summary>
public class ProfileData
{
	public string _strNickName = string.Empty;
	public string _strThumbnail = string.Empty;
	public bool _bShow;

	public ProfileData()
	{
	}

	public ProfileData(string _data)
	{
		string[] parts = _data.Split(';');
		_strNickName = parts[0];
		_strThumbnail = parts[1];
		_bShow = short.Parse(parts[2]) == 1;
	}

	public string GetStringALL()
	{
		return Encode(_strNickName, _strThumbnail, _bShow ? "1" : "0");
	}

	/// <summary>
	/// Only the fields that differ from the old profile (the others left empty), or null when none does.
	/// </summary>
	public string GetChangeData(ProfileData _old)
	{
		string nick = _strNickName == _old._strNickName ? string.Empty : _strNickName;
		string thumb = _strThumbnail == _old._strThumbnail ? string.Empty : _strThumbnail;
		string show = _bShow == _old._bShow ? string.Empty : (_bShow ? "1" : "0");
		if (nick.Length == 0 && thumb.Length == 0 && show.Length == 0)
			return null;
		return Encode(nick, thumb, show);
	}

	static string Encode(string _nick, string _thumb, string _show)
	{
		return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_nick + ";" + _thumb + ";" + _show));
	}
}
