using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;

/// <summary>
/// LoginManager's own state (the other parts only read and write it): the singleton, the server
/// connection, the login flags, the scene-set objects, the callbacks each request stores for its
/// reply, the offline saves into the local database, and applying the connect reply's user data.
/// </summary>
public partial class LoginManager : MonoBehaviour
{
	static LoginManager instance;
	public static LoginManager Instance { get { return instance; } }

	// Wire sizes: a header is a 4-byte size and a 2-byte protocol id; ids and dates are zero padded.
	public const int HEADER_SIZE = 4;
	public const int HEADER_LENGTH = 2;
	public const int USER_ID_SIZE = 20;
	public const int DATE_SIZE = 14;
	// The number of map entries in the connect reply.
	public const int MAP_INFO_COUNT = 30;

	// Gold and score amounts travel XOR-ed with these keys (the server stand-in uses the same).
	public const uint m_nGoldKey = 0x5A3C9E17;
	public const uint m_nScoreKey = 0x2B7D41C3;

	// Server address: a setting (runs and tests point it at the server stand-in).
	public string m_strServerHost = "127.0.0.1";
	public int m_nServerPort = 7000;
	// Push registration's address (RegisterDevice posts the device token there): a setting.
	public string m_strNotifyURL = "http://203.0.113.10:7001/Register";
	public string m_strNotifyIndoURL = "http://203.0.113.10:8001/Register";
	// The report mail's password address and mail server (SendMail): settings.
	public string m_strReportPasswordURL = "https://www.game-server.example/game/cs/pw";
	public string m_strReportSmtpHost = "smtp.gmail.com";
	public int m_nReportSmtpPort = 587;
	private Network.ClientSocket ClientSocket;
	bool isConnect { get { return ClientSocket != null && ClientSocket.isConnected; } }

	public static bool isLogin;
	public static bool isSingle;
	public static bool isAccount;
	public static bool isDaily;
	public static bool isFirst;
	public bool isTest;
	public bool isIndoVersion;
	public ushort m_sVersion = 101;
	public string m_strBuildVersion = "1.0.0";
	// The protocol version the client speaks with the server (as sent in the connect request).
	public ushort getServerVersion { get { return m_sVersion; } }

	public string m_strMyId;
	private string m_strMyNickName;
	private string m_strMyProfileURL;
	private string tokenNotify;
	public string[] gcmSenderIDs;

	private bool isServerData;
	private bool isGetData;
	private bool isLocalUser;
	private bool isLoadFriends;
	private bool _bError;
	private bool isTryInApp;
	private bool isCrossPromotion;
	private bool isInitInApp;
	private bool isNotSupportIAB;
	private bool isQueryInventory;
	private bool isShowBanner;
	private bool isPurchasing;
	private bool _isInapp;
	private bool _isPurchaseOK;
	private bool isRootDevice;
	private bool isHackApp;
	private bool isPassRoot;
	private bool _isSendParts;
	private bool _isGetInvite;
	private bool isCouponEvent;
	private bool isReceiveState;
	private bool isReceiveCheck;
	private bool isReceiveStateResult;
	private bool isSocialLogin;
	private bool isReviewPopupShow;
	private int nPackageRuby;
	private int _reportCount;
	private int nFreeRubyCount;
	private long _pauseTime;
	private string _result;
	private string freeRubyTime;

	// Option reply values (card prices, free gift and ad settings), still encoded as received.
	private short normalRandom;
	private short normalBody;
	private short normalWing;
	private short normalOption;
	private short advanceRandom;
	private short advanceBody;
	private short advanceWing;
	private short advanceOption;
	private short repeatTime;
	private short repeatType;
	private short repeatCount;
	private short rewardValue;
	private ushort AdInterval;
	private ushort AdMaxCnt;
	private ushort MaxForWAD;
	private ushort MaxForRAD;

	private _CONNECT_MULTIV_ACK _connectACK;
	private List<string> m_InviteList;
	private List<GoogleSkuInfo> mySkus;
	public List<PromotionInfo> m_Promotions = new List<PromotionInfo>();

	// Set by the scene.
	public GameObject m_objLoading;
	public GameObject m_objCenter;
	public GameObject m_objDebug;
	public GameObject m_objError;
	public GameObject objLoginButtons;
	public MyPopupDialog m_MessagePop;
	public MyWebView m_MyNoticeWebview;
	public UILabel m_uiLoginInfo;
	public List<InAppInfo> m_InAppList = new List<InAppInfo>();
	public string m_strFBIABkey;
	public string m_strFBIndoIABkey;
	public VoxelBusters.NativePlugins.NativePlugins nativePlugins;
	public GoogleAnalytics googleAnalytics;
	private AdManager adManager;
	private string m_strDebug;

	// Localization keys of the login messages (src/Localization/login.txt).
	public string[] m_strLoginMessage = { "LOGIN_MSG_SNS", "LOGIN_MSG_CONNECT", "LOGIN_MSG_FRIENDS", "LOGIN_MSG_DATA", "LOGIN_MSG_OPTION" };
	public string m_strLocalLoginMsg = "LOGIN_MSG_LOCAL";
	public string m_strEtcErrorTitle = "ETC_ERROR_TITLE";
	public string m_strEtcError = "ETC_ERROR_TEXT";

	// The error table.
	public List<MyErrorPopupInfo> m_Errors = MyErrorPopupInfo.Table(
		"BLACK_USER", "VERSION_ERROR", "SET_BLOCK_MESSAGE", "SERVER_ERROR", "DB_ERROR", "ID_ERROR",
		"NETWORK_ERROR", "NETWORK_ERROR2", "SESSION_REVOKE", "REVIEW_EVENT", "BAND_ERROR_1001", "BAND_ERROR_1002",
		"INAPP_VERIFY_ERROR", "INAPP_FAILED", "ROOT_USER", "HACK_USER", "SNS_LOGIN_TRY_FAILED", "RECONNECT_ERROR",
		"LAUNCH_ERROR", "CROSS_PROMOTION_REWARD", "GAMECENTER_LOGIN_ERR",
		"KAKAO_BLOCKED", "SET_PUSH_OFF", "LINK_SNS_COMPLETE", "LINK_SNS_ERR", "LOGIN_SNS_ERR", "LINK_SNS_LOGOUT",
		"CN_LOGIN_0", "CN_LOGIN_2", "CN_REGISTER_2");

	private ReceiveCallback ReconnectCallback;
	private ReceiveCallback SetProfileCallback;
	private ReceiveCallback SetAllRankCallback;
	private ReceiveCallback SetPartRankCallback;
	private ReceiveCallback GetMyRankCallback;
	private ReceiveCallback SendFriendReqCallback;
	private ReceiveCallback SetGoldCallback;
	private ReceiveCallback SetCoinCallback;
	private ReceiveCallback SetRGWCallback;
	private ReceiveCallback SetEnchantCallback;
	private ReceiveCallback SetRGCallback;
	private ReceiveCallback SetRWCallback;
	private ReceiveCallback SetRBCallback;
	private ReceiveCallback SetGBCallback;
	private ReceiveCallback SetRGWBCallback;
	private ReceiveCallback SetRGWCCallback;
	private ReceiveCallback BuyCardCallback;
	private ReceiveCallback AttendCardCallback;
	private ReceiveCallback SaveDiceCallback;
	private ReceiveCallback SaveDiceCardCallback;
	private ReceiveCallback SaveDayDiceCallback;
	private ReceiveCallback DayMissionRewardCallback;
	private ReceiveCallback ExpandInvenCallback;
	private ReceiveCallback StartShmupGameCallback;
	private ReceiveCallback GiveupCallback;
	private ReceiveCallback GiveupShmupGameCallback;
	private ReceiveCallback EndShmupGameCallback;
	private ReceiveCallback PayGiftCallback;
	private ReceiveCallback GiftListCallback;
	private ReceiveCallback ReceiveItemCallback;
	private ReceiveCallback ReceiveAllCallback;
	private ReceiveCallback VisitCountCallback;
	private ReceiveCallback SetVisitCallback;
	private ReceiveCallback ChangeCharCallback;
	private ReceiveCallback BuyCharCallback;
	private ReceiveCallback BuyItemCallback;
	private ReceiveCallback InviteFriendCallback;
	private ReceiveCallback InviteListCallback;
	private ReceiveCallback SetEquipEnchantCallback;
	private ReceiveCallback SetEquipColorCallback;
	private ReceiveCallback SetPartsInfoCallback;
	private ReceiveCallback SetInvenCallback;
	private ReceiveCallback BuyCargoCallback;
	private ReceiveCallback SetPromotionCallback;
	private ReceiveShortCallback RegisterFacebookCallback;
	private ReceiveShortCallback AcceptFriendCallback;
	private ReceiveShortCallback DeleteFriendCallback;
	private ReceiveShortCallback CheckReceiveStateCallback;
	private ReceiveShortCallback _receiptCallback;
	private ReceiveShortCallback RootCheckCallback;
	private ReceiveString FindFacebookCallback;
	private ReceiveString FindUIDCallback;
	private ReceiveString FindNewUIDCallback;
	private ReceiveIntCallback FindChinaIDCallback;
	private ReceiveIntCallback RegChinaIDCallback;
	private ReceiveIntCallback PackageItemCallback;
	private ReceiveBoolean BannerInfoCallback;
	private ReceiveBoolean GetOptionCallback;
	private ReceiveBoolean RewardADsCallback;
	private ReceiveCouponItems CouponCallback;
	private ReceiveFriendReqCallback GetFriendReqCallback;
	private ReceiveFriendReqCallback2 GetFriendReqCallback2;
	private ReceiveGameFriendCallback GetGameFriendCallback;
	private ReceiveGTCallback GetGameRecomentCallback;
	private ReceiveUserCallback GetVisitCallback;
	private PayCallback _payCallback;
	private PayPackageCallback _payPackageCallback;
	private AttendResult attendResult;
	private AttendDayCallback attendCountCallback;

	// The local database (offline play); its tables and default rows.
	public const string DB_ITEM_INFO_TABLE = "_itemInfo";
	public const string DB_MAP_INFO_TABLE = "_mapInfo";
	public const string DB_SHMUP_INFO_TABLE = "_mapShmupInfo";
	private DBManager DBManager = new DBManager();
	private static readonly string[] itemTable = TableColumns("_item_", 5);
	private static readonly string[] mapTable = TableColumns("_map_", MAP_INFO_COUNT);
	private static readonly string[] mapShmupTable = TableColumns("_shmup_", 60);
	private static readonly object[] itemTableData = DefaultRow(5);
	private static readonly object[] mapTableData = DefaultRow(MAP_INFO_COUNT);
	private static readonly object[] mapShmupTableData = DefaultRow(60);

	static string[] TableColumns(string _prefix, int _count)
	{
		string[] columns = new string[_count + 1];
		columns[0] = "_id";
		for (int i = 1; i <= _count; i++)
			columns[i] = string.Format("{0}{1:00}", _prefix, i);
		return columns;
	}

	static object[] DefaultRow(int _count)
	{
		object[] row = new object[_count + 1];
		row[0] = "localUser";
		for (int i = 1; i <= _count; i++)
			row[i] = 0;
		return row;
	}

	void Awake()
	{
		// The manager a title scene brings runs that title: one kept from an earlier scene is closed and dropped.
		if (instance != null && instance != this)
		{
			instance.Close();
			Destroy(instance.gameObject);
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// The localization key of the SNS name shown in the login messages.
	public string GetSNS { get { return "SNS_NAME"; } }

	#region Server connection
	public void Connect()
	{
		if (ClientSocket == null)
			ClientSocket = new Network.ClientSocket();
		ClientSocket.Connect(m_strServerHost, m_nServerPort);
	}

	// The extra bytes, when given, go out right after the packet.
	public void Send(byte[] _packet, byte[] _extra = null)
	{
		if (!isConnect)
			Connect();
		if (!isConnect)
		{
			ShowErrorMessage("NETWORK_ERROR", null, null);
			return;
		}
		ClientSocket.Send(_packet);
		if (_extra != null)
			ClientSocket.Send(_extra);
	}

	public void Close()
	{
		if (ClientSocket != null)
			ClientSocket.Close();
		ClientSocket = null;
	}

	// Replies are handled on the frame loop's thread, in the order they arrived.
	void Update()
	{
		byte[] reply;
		while (ClientSocket != null && ClientSocket.TryReceive(out reply))
			PacketACK(reply);
	}
	#endregion

	#region Login data
	// The device's user id: made once and kept in the MyUID pref.
	public string GetMyUID()
	{
		if (!PlayerPrefs.HasKey("MyUID"))
		{
			PlayerPrefs.SetString("MyUID", Guid.NewGuid().ToString("N").Substring(0, USER_ID_SIZE));
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString("MyUID");
	}

	// Loads the SNS app friends that ConnectDataSend reads next, each with its game UID from the server.
	IEnumerator GetFriendsInfo()
	{
		bool isDone = false;
		FacebookManager.Instance.CallAPI_Friends((isSuccess) => { isDone = true; });
		while (!isDone)
			yield return null;
		foreach (FacebookManager.Friend friend in FacebookManager.Instance.appFriends)
		{
			isDone = false;
			FindUID(friend.userid, (uid) => { friend.uID = uid; isDone = true; });
			while (!isDone)
				yield return null;
		}
		isLoadFriends = true;
	}

	// The connect reply's items, friends, maps (0 locked, 1 open, 2 boss cleared, as SetLocalMapInfo keeps
	// them), special-map plays, characters, missions, invites and parts go into the managers, its events
	// and notice into their popups. The first game of the day starts the day as reply 2793 does.
	void ReqMyInfo()
	{
		if (_connectACK == null || !_connectACK.m_bSuc)
			return;
		if (ItemManager.Instance != null)
		{
			for (int i = 0; i < ItemManager.Instance.items.Length && i < _connectACK.m_sItemCount.Length; i++)
				ItemManager.Instance.items[i].value = _connectACK.m_sItemCount[i];
		}
		LoadFriendInfo(_connectACK.m_arrFriendInfo);
		MyEvent.g_EventInfo = _connectACK.m_arrEvent;
		MyNotice.g_strContents = _connectACK.m_strLogContents;
		MyNotice.g_nNumber = _connectACK.m_sLogNum;
		InviteManager.m_nInviteCount = _connectACK.m_sInviteCount;
		isFirst = isDaily = _connectACK.m_sFirstGameofDay == 1;
		if (isDaily)
			StartDailyData();
		if (MapManager.Instance != null)
		{
			List<MapInfo> maps = MapManager.Instance.m_Maps;
			for (int i = 0; i < maps.Count && i < _connectACK.m_sMapInfo.Length; i++)
			{
				maps[i]._bOpen = _connectACK.m_sMapInfo[i].m_sOpenStatus > 0;
				maps[i]._bBossClear = _connectACK.m_sMapInfo[i].m_sOpenStatus == 2;
			}
			for (int i = 0; i < MapManager.Instance.m_SpecialMaps.Count && i < _connectACK.m_sShootingMapInfo.Length; i++)
				MapManager.Instance.m_SpecialMaps[i].PlayCount = _connectACK.m_sShootingMapInfo[i].m_sCount;
		}
		if (MyCharacterManager.Instance != null)
		{
			MyCharacterManager.Instance.m_nID = _connectACK.m_sCurCharacter;
			for (int i = 0; i < MyCharacterManager.Instance.m_Characters.Length && i < _connectACK.m_sCharacterEXP.Length; i++)
				MyCharacterManager.Instance.m_Characters[i]._exp = _connectACK.m_sCharacterEXP[i];
			MyCharacterManager.Instance.ResetValue();
		}
		if (MissionManager.Instance != null)
			ReqMyMission(MissionManager.Instance);
		if (DataManager.Instance != null)
			ReqMyParts(DataManager.Instance);
	}

	// The total missions' state and the day's and week's mission counters.
	void ReqMyMission(MissionManager _mission)
	{
		_mission.SetTotalMissionInfo(_connectACK.m_szMission);
		_mission.m_nDayPlayCount = (int)_connectACK.m_nGameCnt;
		_mission.m_nWeekPlayCount = (int)_connectACK.m_nWGameCnt;
		_mission.m_nDaySendWing = _connectACK.m_sDayWingSentCnt;
		_mission.m_nWeekSendWing = _connectACK.m_sWeekWingSentCnt;
		_mission.m_nDayVisitFriend = _connectACK.m_sDayCargoVisitCnt;
		_mission.m_nWeekVisitFirend = _connectACK.m_sWeekCargoVisitCnt;
		_mission.m_nWeekKillEnemy = (int)_connectACK.m_nWeekKillCnt;
		DailyManager daily = _mission._DailyManager;
		daily.Distance = _connectACK.m_nDistance;
		daily.Meteo = _connectACK.m_sMeteo;
		daily.Enemy = _connectACK.m_sEnemy;
		daily.Boss = _connectACK.m_sBoss;
		daily.Combo = _connectACK.m_sCombo;
		daily.Dice = _connectACK.m_sDice;
		daily.Enchant = _connectACK.m_sEnchant;
		daily.MissionStatus = _connectACK.m_sDayMissionStatus;
	}

	// The body, wing, option and special inventories (item codes joined with ';') into the inventory
	// categories 0, 1, 2 and 4 (the result screen keeps special parts in 4), each part found by its code.
	void ReqMyParts(DataManager _data)
	{
		string[] lists = { _connectACK.m_strBodyInvenList, _connectACK.m_strWingInvenList, _connectACK.m_strOptionInvenList, "", _connectACK.m_strSpecialInvenList };
		for (int c = 0; c < lists.Length && c < _data.MyEquipInventory.Count && c < _data.AllEquipments.Count; c++)
		{
			foreach (string code in lists[c].Split(';'))
			{
				BaseEquipment part = _data.AllEquipments[c].Equipments.Find(equip => equip.GetItemCode() == code);
				if (part != null)
					_data.MyEquipInventory[c].AddInventory(part.Clone());
			}
		}
	}

	// The connect reply's ruby, gold and wing (decoded), the wing charge time, the enchant stones, the
	// dice and the cards.
	void ReqMyRuby()
	{
		if (_connectACK == null || !_connectACK.m_bSuc)
			return;
		ReceiveRGW(_connectACK.m_sRubyCount, _connectACK.m_nGoldCount, _connectACK.m_sWingCount);
		TicketCheck.g_nSecond = _connectACK.m_sChargingTime;
		CashManager.GameEnchant = _connectACK.m_sBoxCount;
		BonusManager.BonusCount = _connectACK.m_sDiceCount;
		CashManager.SetAllCardCount(_connectACK.m_sCardCount);
	}

	void GetFriendResult(List<FriendInfo> _info)
	{
		if (FriendManager.Instance == null)
			return;
		FriendManager.Instance.m_listGameFriends.Clear();
		FriendManager.Instance.m_listGameFriends.AddRange(_info);
	}
	#endregion

	#region Offline saves (local database)
	// Writes the 'localUser' row of a table: the columns, then their values.
	void SaveLocal(string _table, string _columns, params object[] _values)
	{
		string names = "'localUser'";
		for (int i = 0; i < _values.Length; i++)
			names += ", @p" + i;
		SqliteCommand cmd = new SqliteCommand(string.Format("INSERT OR REPLACE INTO {0} (_id, {1}) VALUES ({2})", _table, _columns, names), DBManager.getConnection);
		for (int i = 0; i < _values.Length; i++)
			cmd.Parameters.AddWithValue("@p" + i, _values[i]);
		cmd.ExecuteNonQuery();
		cmd.Dispose();
	}

	public void SetLocalUserInfo()
	{
		SaveLocal("_userInfo", "_ruby, _gold, _wing, _enchant", CashManager.GameDiamond, CashManager.GameCoin, TicketCheck.getTicket, CashManager.GameEnchant);
	}

	public void SetLocalCardInfo()
	{
		SaveLocal("_cardInfo", "_card_01, _card_02, _card_03, _card_04, _card_05, _card_06, _card_07, _card_08",
			CashManager.RandomCard, CashManager.BodyCard, CashManager.WingCard, CashManager.OptionCard,
			CashManager.RandomCardA, CashManager.BodyCardA, CashManager.WingCardA, CashManager.OptionCardA);
	}

	public void SetLocalAllItemInfo(ushort[] _items)
	{
		object[] values = new object[_items.Length];
		for (int i = 0; i < _items.Length; i++)
			values[i] = (int)_items[i];
		SaveLocal(DB_ITEM_INFO_TABLE, string.Join(", ", itemTable, 1, _items.Length), values);
	}

	public void SetLocalCharacterInfo(int _id, int _exp)
	{
		SaveLocal("_characterInfo", "_char, _exp", _id, _exp);
	}

	public void SetLocalCurCharInfo(int _id)
	{
		SaveLocal("_curCharInfo", "_char", _id);
	}

	public void SetLocalRecordInfo()
	{
		for (int i = 0; i < MapManager.Instance.m_Maps.Count; i++)
		{
			MapInfo map = MapManager.Instance.m_Maps[i];
			SaveLocal("_recordInfo", "_map, _distance, _score, _total", i, map._nDistanceRecord, map._nScoreRecord, map._nTotalRecord);
		}
	}

	public void SetLocalEquipInfo()
	{
		int category = 0;
		foreach (BaseEquipCategory _cate in DataManager.Instance.MyEquipInventory)
		{
			List<string> ids = _cate.Equipments.ConvertAll(equip => equip._ID);
			SaveLocal("_equipInfo", "_category, _parts", category++, string.Join(";", ids.ToArray()));
		}
	}

	public void SetLocalHangarInfo()
	{
		ushort[] hangar = DataManager.Instance.m_Hangar;
		for (int i = 0; hangar != null && i < hangar.Length; i++)
			SaveLocal("_hangarInfo", "_slot, _value", i, (int)hangar[i]);
	}
	#endregion
}
