namespace ProtocolBufferData
{
	/// <summary>Login request (1440-1448): the 1448 form carries a second friend list.</summary>
	public class _CONNECT_MULTIV_REQ
	{
		public _PROTOCOL_HEADER _header;
		public ushort m_sOS;
		public ushort m_sVersion;
		public short m_sCurLogNum;
		public ushort m_sCurEventNum;
		public string m_strMyID;
		public ushort m_sFriendContentSize;
		public string m_strFriendList;
		public ushort m_sFriendContentSize2;
		public string m_strFriendList2;
	}
}
