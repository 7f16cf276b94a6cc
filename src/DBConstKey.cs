/// <summary>
/// Keys of the game's constant values; a key is also the number of that item (GAME_DIAMOND is the ruby, 2).
/// </summary>
public enum DBConstKey
{
	GAME_DIAMOND = 2,
}
