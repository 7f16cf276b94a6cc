/// <summary>
/// One character's level, exp and whether it was bought.
/// </summary>
[System.Serializable]
public class CharacterInfo
{
	public int _level = 1;
	public int _exp;
	public bool _Purchase;
}
