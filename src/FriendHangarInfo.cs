using UnityEngine;

/// <summary>
/// The friend whose hangar is visited: the ID asked for and the data the server sent, kept for the friends scene.
/// </summary>
public class FriendHangarInfo : MonoBehaviour
{
	private static FriendHangarInfo instance;
	public static FriendHangarInfo Instance { get { return instance; } }

	public string m_strUserID;
	public _USER_INFO m_UserInfo;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetUserID(string _strID)
	{
		m_strUserID = _strID;
	}

	public void Initialize(_USER_INFO _info)
	{
		m_UserInfo = _info;
	}
}
