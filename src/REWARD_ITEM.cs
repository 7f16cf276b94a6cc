/// <summary>
/// Reward types as the server sends them (1 wing, 2 ruby, 3 gold, ...); LoginManager.AddItem grants them.
/// </summary>
public enum REWARD_ITEM
{
	RIT_RANDOMCARD = 1,
	RIT_RUBY = 2,
	RIT_GOLD = 3,
	RIT_BONUS = 4,
	RIT_ENCHANT = 5,
	RIT_RANDOMCARD_COMPOSE = 6,
	RIT_BODY_COMPOSE = 7,
	RIT_WING_COMPOSE = 8,
	RIT_OPTION_COMPOSE = 9,
}
