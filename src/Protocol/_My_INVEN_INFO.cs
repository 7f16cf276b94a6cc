/*
 * Groups three sized parts-ID entries: body, wing and option.
 */
namespace ProtocolBufferData
{
	public class _My_INVEN_INFO
	{
		public _INVEN_INFO m_Body;
		public _INVEN_INFO m_Wing;
		public _INVEN_INFO m_Option;
	}
}
