/*
 * Same layout as _GAME_GT_INFO: ID, sized nickname, character and level fields.
 */
namespace ProtocolBufferData
{
	public class _FRIENDSHIP_INFO_2
	{
		public string strFriendID;
		public short sNickSize;
		public string strNick;
		public short sCurChar;
		public ushort sCharLevel;
	}
}
