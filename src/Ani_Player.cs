using UnityEngine;

/// <summary>
/// Race-mode player: crash state and the special skill, which runs for m_dwSkillTime seconds.
/// </summary>
public class Ani_Player : MonoBehaviour
{
	public static Ani_Player Instance;
	public static bool g_bCrash;

	public float m_dwSkillTime = 3.0f;

	private bool m_bSpecialSkill;

	void Awake()
	{
		Instance = this;
	}

	public bool getCrashState()
	{
		return g_bCrash;
	}

	public bool GetSpecialSkillState()
	{
		return m_bSpecialSkill;
	}

	public void PlaySpecialSkill()
	{
		m_bSpecialSkill = true;
		Invoke("EndSpecialSkill", m_dwSkillTime);
	}

	private void EndSpecialSkill()
	{
		m_bSpecialSkill = false;
	}
}
