/*
 * One map's open status, held as a single unsigned 16-bit value.
 */
namespace ProtocolBufferData
{
	public class _MAP_INFO
	{
		public ushort m_sOpenStatus;
	}
}
