namespace ProtocolBufferData
{
	/// <summary>A friend row; m_nScore and m_nMaxScore carry the score key.</summary>
	public class _FRIEND_INFO
	{
		public string m_strFriendID;
		public uint m_nScore;
		public uint m_nMaxScore;
		public bool recvGiftOn;
		public bool sentWingGift;
		public ushort m_sMapNumber;
		public bool bVisit;
	}
}
