/*
 * The same three currency fields, with the same types, as _ITEM_ALL_INFO.
 */
namespace ProtocolBufferData
{
	public class _RGW_INFO
	{
		public ushort m_sRubyCount;
		public uint m_nGoldCount;
		public ushort m_sWingCount;
	}
}
