using UnityEngine;

/// <summary>
/// Shooting-mode player controller; UseSkill puts the special skill (m_objSkill) at the player.
/// </summary>
public class NewController : MonoBehaviour
{
	public static NewController Instance;

	public bool isTest;
	public GameObject m_objSkill;

	void Awake()
	{
		Instance = this;
	}

	public void UseSkill()
	{
		Instantiate(m_objSkill, transform.position, Quaternion.identity);
	}
}
