using UnityEngine;

/// <summary>
/// The home scene's start: it sets up the dungeon buttons and, once per login (g_bReady, cleared by
/// InitFlag), shows the start-up popups one after another: Notice, Event, Daily, Lottery. Each
/// popup reports its close to CheckPopup by name. g_bCouponEvent: the server runs a coupon event.
/// </summary>
public class StartManager : MonoBehaviour
{
	private static StartManager instance;
	public static StartManager Instance { get { return instance; } }

	public static bool g_bCouponEvent;
	public static bool g_bReady;

	static readonly string[] POPUPS = { "Notice", "Event", "Daily", "Lottery" };
	public GameObject m_objNotice;
	public GameObject m_objEvent;
	public GameObject m_objDaily;
	public GameObject m_objLottery;
	public StartButtons[] m_DungeonButtons = new StartButtons[0];

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		for (int i = 0; i < m_DungeonButtons.Length; i++)
			m_DungeonButtons[i].Init(i);
		if (!g_bReady)
		{
			g_bReady = true;
			ShowPopup(0);
		}
	}

	/// <summary>
	/// The named start-up popup is done: it is hidden and the next one with something to show opens.
	/// </summary>
	public void CheckPopup(string _name)
	{
		int index = System.Array.IndexOf(POPUPS, _name);
		if (Popup(index) != null)
			Popup(index).SetActive(false);
		ShowPopup(index + 1);
	}

	void ShowPopup(int _index)
	{
		for (int i = _index; i < POPUPS.Length; i++)
		{
			if (Popup(i) != null && IsWanted(i))
			{
				Popup(i).SetActive(true);
				return;
			}
		}
	}

	GameObject Popup(int _index)
	{
		switch (_index)
		{
		case 0: return m_objNotice;
		case 1: return m_objEvent;
		case 2: return m_objDaily;
		case 3: return m_objLottery;
		default: return null;
		}
	}

	// A notice or events the player chose not to see again (MyNotice, MyEvent prefs) are skipped, and
	// the daily board shows when the day's reward is waiting.
	bool IsWanted(int _index)
	{
		switch (_index)
		{
		case 0:
			return MyNotice.g_strContents.Length > 0 && (!PlayerPrefs.HasKey("MyNotice") || PlayerPrefs.GetInt("MyNotice") != MyNotice.g_nNumber);
		case 1:
			if (MyEvent.g_EventInfo == null)
				return false;
			foreach (_EVENT_INFO info in MyEvent.g_EventInfo)
				if (info.m_sEventNum > PlayerPrefs.GetInt("MyEvent", 0))
					return true;
			return false;
		case 2:
			return PlayerPrefs.HasKey("checkDailyFlag");
		default:
			return true;
		}
	}

	public static void InitFlag()
	{
		g_bCouponEvent = false;
		g_bReady = false;
	}
}
