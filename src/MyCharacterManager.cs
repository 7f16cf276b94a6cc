using UnityEngine;

/// <summary>
/// The player's characters (level, exp, bought), the one in play and the play records.
/// </summary>
public class MyCharacterManager : MonoBehaviour
{
	private static MyCharacterManager instance;
	public static MyCharacterManager Instance { get { return instance; } }

	public CharacterInfo[] m_Characters = new CharacterInfo[0];
	public CharacterInfo m_CharacterInfo;
	public int m_nID;
	public RecordInfo m_recordInfo = new RecordInfo();

	[System.Serializable]
	public class LevelReward
	{
		public Reward[] _rewards = new Reward[0];
	}

	[System.Serializable]
	public class Reward
	{
		public RewardType _type;
		public int _value;
	}

	// The rewards of each level; levels past the end use the last entry.
	public LevelReward[] m_LevelReward = new LevelReward[0];

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public int GetThisLevel()
	{
		return m_CharacterInfo != null ? m_CharacterInfo._level : 1;
	}

	/// <summary>
	/// Pays out the rewards of the level just reached.
	/// </summary>
	public void SubmitLevelUp()
	{
		LevelReward _reward = m_LevelReward[Mathf.Min(GetThisLevel(), m_LevelReward.Length - 1)];
		foreach (Reward _item in _reward._rewards)
		{
			if (_item._type == RewardType.Coin)
				CashManager.Instance.EarnCoin(_item._value);
			else if (_item._type == RewardType.Enchant)
				CashManager.Instance.EarnEnchant(_item._value);
			else
				CashManager.Instance.EarnDiamond(_item._value);
		}
	}

	/// <summary>
	/// Makes the chosen character (m_nID) the one in play.
	/// </summary>
	public void ResetValue()
	{
		m_CharacterInfo = m_nID < m_Characters.Length ? m_Characters[m_nID] : null;
	}
}
