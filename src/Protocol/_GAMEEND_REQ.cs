/*
 * Values only, no logic. Of its arrays, only m_sMapInfo has a count field, m_sMapCount; the others
 * carry none.
 */
namespace ProtocolBufferData
{
	/// <summary>Race result, written field by field in this order by GameEnd and GameEndSingle.</summary>
	public class _GAMEEND_REQ
	{
		public uint m_nScore;
		public ushort m_sRubyCount;
		public uint m_nGoldCount;
		public ushort m_sWingCount;
		/// <summary>
		/// Unsigned 16-bit here, while the login reply holds m_nWeekKillCnt as uint.
		/// </summary>
		public ushort m_nWeekKillCnt;
		public ushort m_sEnchantCount;
		public ushort m_sDiceCount;
		public ushort m_sStoneCount;
		public ushort m_sKillCount;
		public ushort m_sTDiceCount;
		public ushort m_sTDeathCount;
		public ushort m_sTMagnetCount;
		public ushort m_sTNitroCount;
		public ushort m_sTLaserCount;
		public ushort m_sTBossCount;
		public ushort m_sTSkillCount;
		public uint m_nTotalDistance;
		/// <summary>
		/// 16-bit here, though the login reply's m_nTotalGameCount is uint.
		/// </summary>
		public ushort m_nTotalGameCount;
		public ushort[] m_sItemCount;
		public ushort m_sCurCharacter;
		/// <summary>
		/// A single 64-bit value, unlike the ushort array the login reply carries.
		/// </summary>
		public ulong m_sCharacterEXP;
		public ushort m_sStartMap;
		public ushort m_sMapCount;
		public _MAP_INFO[] m_sMapInfo;
		public ushort m_sMapCurrent;
		public byte[] m_szMission;
		public int m_nDistance;
		public short m_sMeteo;
		public short m_sEnemy;
		public short m_sBoss;
		public short m_sCombo;
		public bool m_bChangeCard;
		public ushort[] m_sCardCount;
	}
}
