/*
 * An event entry; StartManager shows events whose number exceeds the saved MyEvent value.
 */
namespace ProtocolBufferData
{
	public class _EVENT_INFO
	{
		public ushort m_sEventNum;
		public ushort m_sEventSize;
		public string m_strEventContents;
	}
}
