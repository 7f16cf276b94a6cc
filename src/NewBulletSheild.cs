/*
 * Destroys enemy NewBullet objects that collide with it, spawning their hit particle, and removes
 * itself after DestroyDelay seconds. If it has no Rigidbody, one is added with every axis frozen,
 * and Update wakes the Rigidbody whenever physics lets it sleep.
 */
using UnityEngine;
using System.Collections;

public class NewBulletSheild : MonoBehaviour
{
    private NewBullet _bullet;
    private Rigidbody _rigidBody;
    public float DestroyDelay = 1.0f;

    private IEnumerator Start()
    {
        if (rigidbody == null)
        {
            _rigidBody = gameObject.AddComponent<Rigidbody>();
            _rigidBody.constraints = RigidbodyConstraints.FreezeAll;
        }

        // A delay of zero or less leaves the shield in place until something else destroys it.
        if (DestroyDelay > 0.0f)
        {
            yield return new WaitForSeconds(DestroyDelay);
            Destroy(gameObject);
        }

        yield return null;
    }

    void Update()
    {
        if (rigidbody != null)
        {
            if(rigidbody.IsSleeping())
            {
                rigidbody.WakeUp();
            }
        }
    }

    public void OnCollisionEnter(Collision _col)
    {
        foreach (ContactPoint _contact in _col.contacts)
        {
            if (_contact.otherCollider.tag.Equals("Bullet"))
            {
                _bullet = _contact.otherCollider.GetComponentInChildren<NewBullet>();
                if (_bullet != null)
                {
                    // Player bullets pass untouched; after one enemy bullet is destroyed the loop
                    // stops, so that bullet is not handled again for its other contact points.
                    if (_bullet.isEnemy)
                    {
                        if(_bullet.m_objParticle != null)
                        {
                            Instantiate(_bullet.m_objParticle, _bullet.transform.position, Quaternion.identity);
                        }

                        _bullet.DestroyNotRoot();
                        break;
                    }
                }
            }
        }
    }
}
