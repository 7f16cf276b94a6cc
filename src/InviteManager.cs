using UnityEngine;

/// <summary>
/// The invite event state the server sends: whether the event runs, and how many friends were invited.
/// </summary>
public class InviteManager : MonoBehaviour
{
	public static bool isInviteEvent;
	public static int m_nInviteCount;
}
