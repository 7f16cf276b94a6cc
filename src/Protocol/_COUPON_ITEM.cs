/*
 * Holds a signed 16-bit item code paired with its count.
 */
namespace ProtocolBufferData
{
	public class _COUPON_ITEM
	{
		public short ItemCode;
		public short ItemCount;
	}
}
