/// <summary>
/// Kinds of play item. The item of kind 0 has no buy button.
/// </summary>
public enum eItemType
{
	SpecialSkill = 4,
}
