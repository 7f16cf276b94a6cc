using UnityEngine;

/// <summary>
/// What every bullet carries: who fired it, its power, the hit particle and how it is removed.
/// </summary>
public class BaseBullet : MonoBehaviour
{
	public eBulletType m_eType = eBulletType.Particle;
	public bool isEnemy;
	public float m_dwPower;
	public GameObject m_objParticle;

	/// <summary>
	/// Removes the bullet's own object; the root it hangs under (a pattern or spawner) stays.
	/// </summary>
	public void DestroyNotRoot()
	{
		Destroy(gameObject);
	}
}
