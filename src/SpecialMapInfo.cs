/// <summary>
/// A special map (a dungeon stage) that may be played LimitCount times a day; its shooting-mode
/// records (best score, plays, star pieces) are a MapInfo's.
/// </summary>
[System.Serializable]
public class SpecialMapInfo : MapInfo
{
	public int LimitCount;

	public int getRemainCount { get { return LimitCount - PlayCount; } }
}
