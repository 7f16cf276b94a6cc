namespace Protocol
{
	/// <summary>Promotion and root-check requests; each is answered by the id one above it.</summary>
	public enum PROTOCOL_DEFINE : ushort
	{
		PROTOCOL_UPDATE_PROMOTION_STATE = 2540,
		PROTOCOL_CHECK_ROOT = 3710,
	}
}
