/*
 * A friend entry: ID, nickname and image, each string after its size, then state.
 */
namespace ProtocolBufferData
{
	public class _FRIENDSHIP_INFO
	{
		public string strFriendID;
		public short sNickSize;
		public string strNick;
		public short sImageSize;
		public string m_strImage;
		public short sState;
	}
}
