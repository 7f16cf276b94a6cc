/// <summary>
/// Kinds of level-up reward: coin and enchant have their own icons, the rest share one.
/// </summary>
public enum RewardType
{
	Coin = 0,
	Enchant,
	Ruby,
}
