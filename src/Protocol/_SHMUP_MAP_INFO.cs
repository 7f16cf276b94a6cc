/*
 * One shooting map's count, held as a single unsigned 16-bit value.
 */
namespace ProtocolBufferData
{
	public class _SHMUP_MAP_INFO
	{
		public ushort m_sCount;
	}
}
