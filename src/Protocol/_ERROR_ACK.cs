namespace ProtocolBufferData
{
	/// <summary>Reply 100: the error text is always 20 bytes, whatever ErrorSize says.</summary>
	public class _ERROR_ACK
	{
		public ushort ErrorSize;
		public string ErrorMessage;
	}
}
