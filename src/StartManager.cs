using UnityEngine;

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

	public static void InitFlag()
	{
		g_bCouponEvent = false;
		g_bReady = false;
	}
}
