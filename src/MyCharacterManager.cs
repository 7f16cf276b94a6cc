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

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Makes the chosen character (m_nID) the one in play.
	/// </summary>
	public void ResetValue()
	{
		m_CharacterInfo = m_nID < m_Characters.Length ? m_Characters[m_nID] : null;
	}
}
