/// <summary>
/// One mission's state.
/// </summary>
[System.Serializable]
public class Mission
{
	public bool _bComplete;
	public bool _bGetReward;
}
