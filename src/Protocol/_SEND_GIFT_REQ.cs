/*
 * Request values: the header first, then friend ID, gift type and count.
 */
namespace ProtocolBufferData
{
	public class _SEND_GIFT_REQ
	{
		public _PROTOCOL_HEADER _header;
		public string m_strFriendID;
		public ushort m_sGiftType;
		public ushort m_sGiftCount;
	}
}
