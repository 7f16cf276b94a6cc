using UnityEngine;

/// <summary>
/// The rank list screen's shared flags: isInit is false until the list was built for this login,
/// refreshFriend asks it to rebuild from the new friend list.
/// </summary>
public class RankList : MonoBehaviour
{
	public static bool isInit;
	public static bool refreshFriend;
}
