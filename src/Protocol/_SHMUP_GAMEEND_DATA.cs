namespace ProtocolBufferData
{
	/// <summary>Shmup result; m_sCardCount (8 counts) is sent only with isCardChange, strPartsInven only with isSpecialParts.</summary>
	public class _SHMUP_GAMEEND_DATA
	{
		public short m_sMapNum;
		public short m_sGameCount;
		public bool bSuccess;
		public ushort m_sRubyCount;
		public uint m_nGoldCount;
		public ushort m_sBoxCount;
		public ushort m_sDiceCount;
		public ushort m_sSkillCount;
		public bool isCardChange;
		public ushort[] m_sCardCount;
		public bool isSpecialParts;
		public short partsSize;
		public string strPartsInven;
	}
}
