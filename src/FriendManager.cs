using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the friend lists and the rank data the server sends.
/// </summary>
public class FriendManager : MonoBehaviour
{
	public static FriendManager instance;
	public static FriendManager Instance { get { return instance; } }

	public List<FriendInfo> m_listFriends = new List<FriendInfo>();
	public List<FriendInfo> m_listNonFriends = new List<FriendInfo>();
	public List<FriendInfo> m_listGameFriends = new List<FriendInfo>();
	public List<FriendInfo> m_listRecomment = new List<FriendInfo>();
	public List<FriendInfo> m_listRequested = new List<FriendInfo>();
	public List<TopRankInfo> m_listTopRank = new List<TopRankInfo>();

	public int m_nTotalRankMainNum;
	public short m_sTotalRankSubNum;
	public int m_nMyTotalRank;
	public int m_nMyScore;

	public short m_sGameFriendCount;
	public short m_sRequestFriendCount;
	public short m_sDeleteFriendCount;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Orders the friends by score, highest first.
	/// </summary>
	public void ListReorder()
	{
		m_listFriends.Sort((a, b) => b.score.CompareTo(a.score));
	}
}
