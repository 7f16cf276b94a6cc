/// <summary>
/// Where an item came from, as the packets number it (the same numbers as REWARD_ITEM).
/// </summary>
public enum IPACKET_ITEM_ORGIN_TYPE
{
	RUBY = 2,
}
