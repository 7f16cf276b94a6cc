/*
 * A gift entry: friend ID, type, number, and a date kept as text.
 */
namespace ProtocolBufferData
{
	public class _GIFT_INFO
	{
		public string m_strFriendID;
		public ushort m_sGiftType;
		public ushort m_sGiftNum;
		public string m_strGiftDate;
	}
}
