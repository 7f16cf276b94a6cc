/*
 * Reply values: a success flag, then the wing count and charging time.
 */
namespace ProtocolBufferData
{
	public class _GAMESTART_ACK
	{
		public bool m_bSuccess;
		public ushort m_sWingCount;
		public ushort m_sChargingTime;
	}
}
