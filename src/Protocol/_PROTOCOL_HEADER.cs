namespace ProtocolBufferData
{
	/// <summary>Six bytes before every packet body: the body size (header not counted), then the protocol id.</summary>
	public struct _PROTOCOL_HEADER
	{
		public uint size;
		public ushort protocol;
	}
}
