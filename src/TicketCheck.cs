using UnityEngine;

/// <summary>
/// The play tickets (wings) and the seconds until the next one is charged.
/// </summary>
public class TicketCheck : MonoBehaviour
{
	public static int getTicket { get; set; }
	public static int g_nSecond { get; set; }

	public static int GetCount { get { return getTicket; } }

	public static void AddPlayCount(int _nCount)
	{
		getTicket += _nCount;
	}
}
