/// <summary>
/// Shooting stage kinds: a default stage ends with the mid boss, a boss stage with the final boss.
/// </summary>
public enum eTanStageType
{
	StageType_Default = 0,
	StageType_Boss,
}
