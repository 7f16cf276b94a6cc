using UnityEngine;

/// <summary>
/// A special map that may be played LimitCount times a day.
/// </summary>
[System.Serializable]
public class SpecialMapInfo
{
	public int LimitCount;
	public int PlayCount;

	public int getRemainCount { get { return LimitCount - PlayCount; } }
}
