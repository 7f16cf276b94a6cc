/*
 * Same field layout as _FRIENDSHIP_INFO_2: ID, sized nickname, character, level.
 */
namespace ProtocolBufferData
{
	public class _GAME_GT_INFO
	{
		public string strFriendID;
		public short sNickSize;
		public string strNick;
		public short sCurChar;
		public ushort sCharLevel;
	}
}
