using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The game's side of the Facebook SDK: login and logout, the player's own data and the friends who play.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	public class Friend
	{
		public string uID = string.Empty;	// the game UID, when known
		public string userid;				// the Facebook ID
		public string nickname;
		public string profileImageUrl;
	}

	private static FacebookManager instance;
	public static FacebookManager Instance { get { return instance; } }

	public string _userId = string.Empty;
	public string _userName = string.Empty;
	public string _profileImageUrl = string.Empty;
	public bool messageBlocked;
	public List<Friend> appFriends = new List<Friend>();

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void CallFBLogin(Action<bool> _callback)
	{
		if (!FB.IsInitialized)
		{
			FB.Init(() => CallFBLogin(_callback));
			return;
		}
		FB.Login("public_profile,user_friends", result => {
			bool isLogin = string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn;
			if (isLogin)
				_userId = FB.UserId;
			_callback(isLogin);
		});
	}

	public void CallFBLogout()
	{
		FB.Logout();
		_userId = string.Empty;
		_userName = string.Empty;
		_profileImageUrl = string.Empty;
		appFriends.Clear();
	}

	/// <summary>
	/// Reads the player's ID, name and picture; with _withFriends the friends too. The callback gets success.
	/// </summary>
	public void CallAPI_Me(bool _withFriends, Action<bool> _callback)
	{
		FB.API("/me?fields=id,name,picture", HttpMethod.GET, result => {
			if (!string.IsNullOrEmpty(result.Error))
			{
				_callback(false);
				return;
			}
			JsonData me = JsonMapper.ToObject(result.Text);
			_userId = (string)me["id"];
			_userName = (string)me["name"];
			_profileImageUrl = PictureURL(me);
			if (_withFriends)
				CallAPI_Friends(_callback);
			else
				_callback(true);
		});
	}

	/// <summary>
	/// Reads the player's friends who play the game into appFriends. The callback gets success.
	/// </summary>
	public void CallAPI_Friends(Action<bool> _callback)
	{
		FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, result => {
			if (!string.IsNullOrEmpty(result.Error))
			{
				_callback(false);
				return;
			}
			appFriends.Clear();
			JsonData data = JsonMapper.ToObject(result.Text)["data"];
			for (int i = 0; i < data.Count; i++)
			{
				Friend friend = new Friend();
				friend.userid = (string)data[i]["id"];
				friend.nickname = (string)data[i]["name"];
				friend.profileImageUrl = PictureURL(data[i]);
				appFriends.Add(friend);
			}
			_callback(true);
		});
	}

	static string PictureURL(JsonData _user)
	{
		if (!_user.ContainsKey("picture"))
			return string.Empty;
		return (string)_user["picture"]["data"]["url"];
	}
}
