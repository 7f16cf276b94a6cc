using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The home scene's start-up flags: g_bCouponEvent (the server runs a coupon event) and g_bReady
/// (back from a game).
/// </summary>
public class StartManager : MonoBehaviour
{
	private static StartManager instance;
	public static StartManager Instance { get { return instance; } }

	public static bool g_bCouponEvent;
	public static bool g_bReady;

	void Awake()
	{
		instance = this;
	}

	// The start-up popups that have closed, by name ("Daily", "Lottery", ...), in order.
	public List<string> m_ClosedPopups = new List<string>();

	public void CheckPopup(string _strName)
	{
		m_ClosedPopups.Add(_strName);
	}

	public static void InitFlag()
	{
		g_bCouponEvent = false;
		g_bReady = false;
	}
}
