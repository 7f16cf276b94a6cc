/*
 * Carries no logic, only values. Each string sits right after the ushort that gives its size, and
 * each list sits right after its count, so code that fills it follows the field order down the
 * class.
 */
using System;

namespace ProtocolBufferData
{
	/// <summary>
	/// Login reply (1440-1449), fields in wire order. Ruby, gold and wing are kept as they came
	/// (still keyed); the lists stay null when their count is 0.
	/// </summary>
	public class _CONNECT_MULTIV_ACK
	{
		public bool m_bSuc;
		public ushort m_sLogSize;
		/// <summary>
		/// Signed, like the m_sCurLogNum the login request sends, so the two log numbers compare
		/// directly.
		/// </summary>
		public short m_sLogNum;
		public string m_strLogContents;
		/// <summary>
		/// These are counts, not lengths: m_sEventCount, m_sFriendCount and m_sGiftCount each give
		/// the number of entries in the array that follows.
		/// </summary>
		public ushort m_sEventCount;
		public _EVENT_INFO[] m_arrEvent;
		public ushort m_sFriendCount;
		public _FRIEND_INFO[] m_arrFriendInfo;
		public ushort m_sGiftCount;
		public _GIFT_INFO[] m_arrGiftInfo;
		public ushort m_sRubyCount;
		public uint m_nGoldCount;
		public ushort m_sWingCount;
		public string m_strLastGameTime;
		public ushort m_sChargingTime;
		public ushort m_sFirstGameofDay;
		public ushort m_sBoxCount;
		public ushort m_sDiceCount;
		public ushort m_sStoneCount;
		public uint m_sKillCount;
		public uint m_nMaxScore;
		public ushort m_nUserStatus;
		public ushort m_sTDiceCount;
		public ushort m_sTDeathCount;
		public ushort m_sTMagnetCount;
		public ushort m_sTNitroCount;
		public ushort m_sTLaserCount;
		public ushort m_sTBossCount;
		public ushort m_sTSkillCount;
		public uint m_nTotalDistance;
		public uint m_nTotalGameCount;
		public uint m_nWGameCnt;
		public uint m_nGameCnt;
		public ushort m_sWeekWingSentCnt;
		public ushort m_sDayWingSentCnt;
		public ushort m_sWeekCargoVisitCnt;
		public ushort m_sDayCargoVisitCnt;
		public uint m_nWeekKillCnt;
		public bool m_bCrossUser;
		/// <summary>
		/// These arrays have no count field beside them.
		/// </summary>
		public ushort[] m_nCargo;
		public Int16[] m_sInvenSlotNum;
		/// <summary>
		/// From here on, each Size field measures the ID or list string right after it: first the
		/// four equipped parts, then the four inventories.
		/// </summary>
		public ushort m_sCurBodySize;
		public string m_strCurBodyID;
		public ushort m_sCurWingSize;
		public string m_strCurWingID;
		public ushort m_sCurOptionSize;
		public string m_strCurOptionID;
		public ushort m_sCurSpecialSize;
		public string m_strCurSpecialID;
		public ushort m_sBodyInvenSize;
		public string m_strBodyInvenList;
		public ushort m_sWingInvenSize;
		public string m_strWingInvenList;
		public ushort m_sOptionInvenSize;
		public string m_strOptionInvenList;
		public ushort m_sSpecialInvenSize;
		public string m_strSpecialInvenList;
		public ushort m_sCurCharacter;
		public ushort[] m_sCharacterEXP;
		public ushort[] m_sItemCount;
		public ushort[] m_sCardCount;
		public ushort m_sCurMap;
		/// <summary>
		/// One _MAP_INFO open status per map, and one _SHMUP_MAP_INFO count per shooting map.
		/// </summary>
		public _MAP_INFO[] m_sMapInfo;
		public _SHMUP_MAP_INFO[] m_sShootingMapInfo;
		/// <summary>
		/// Mission state stays as raw bytes here.
		/// </summary>
		public byte[] m_szMission;
		public int m_nDistance;
		public short m_sMeteo;
		public short m_sEnemy;
		public short m_sBoss;
		public short m_sCombo;
		public short m_sDice;
		public short m_sEnchant;
		public short m_sDayMissionStatus;
		public bool m_bProfile;
		public int m_nTotalRankMainNum;
		public short m_sTotalRankSubNum;
		public ushort m_sInviteCount;
		public int m_nDayShmupCount;
		public int m_nTotalShmupCount;
		public int m_nTotalClearShmupCount;
	}
}
