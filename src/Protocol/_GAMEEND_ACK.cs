/*
 * Reply values: a success flag, friend and gift arrays each after its count, then wing and
 * charging fields.
 */
namespace ProtocolBufferData
{
	public class _GAMEEND_ACK
	{
		public bool m_bSuccess;
		public ushort m_sFriendCount;
		public _FRIEND_INFO[] m_arrFriendInfo;
		public ushort m_sGiftCount;
		public _GIFT_INFO[] m_arrGiftInfo;
		public ushort m_sWingCount;
		public ushort m_sChargingTime;
	}
}
