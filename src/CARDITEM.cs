/// <summary>
/// Items a card can give; LoginManager.AddItem grants them. The numbers stay apart from REWARD_ITEM's.
/// </summary>
public enum CARDITEM
{
	ICT_RANDOMCARD = 101,
	ICT_RUBY = 102,
	ICT_GOLD = 103,
	ICT_BONUS = 104,
	ICT_ENCHANT = 105,
	ICT_CARDCOMPOSE = 106,
	ICT_BODYCOMPOSE = 107,
	ICT_WINGCOMPOSE = 108,
	ICT_OPTIONCOMPOSE = 109,
	ICT_RANDOMCARD_A = 110,
	ICT_BODYCOMPOSE_A = 111,
	ICT_WINGCOMPOSE_A = 112,
	ICT_OPTIONCOMPOSE_A = 113,
}
