/*
 * Holds a friend's records in the login reply's types: cargo array, equipped IDs, character data
 * and mission bytes.
 */
namespace ProtocolBufferData
{
	/// <summary>A friend's hangar (reply 2781).</summary>
	public class _USER_INFO
	{
		public uint m_nMaxDistance;
		public uint m_nMaxScore;
		public ushort[] m_nCargo;
		/// <summary>
		/// Each Size field measures the ID string right after it.
		/// </summary>
		public ushort m_sCurBodySize;
		public string m_strCurBodyID;
		public ushort m_sCurWingSize;
		public string m_strCurWingID;
		public ushort m_sCurOptionSize;
		public string m_strCurOptionID;
		public ushort m_sCurSpecialSize;
		public string m_strCurSpecialID;
		public ushort m_sCurCharacter;
		public ushort[] m_sCharacterEXP;
		public byte[] m_Mission;
	}
}
