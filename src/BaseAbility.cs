/// <summary>
/// Ability kinds the equipment adds up; DataManager.getAbility gives the total of one kind.
/// </summary>
public class BaseAbility
{
	public enum eBaseAbilityType
	{
		SpecialPower = 0,
	}
}
