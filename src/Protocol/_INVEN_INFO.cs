/*
 * One parts ID string, after the size field that measures it.
 */
namespace ProtocolBufferData
{
	public class _INVEN_INFO
	{
		public ushort m_sIDSize;
		public string m_strPartsID;
	}
}
