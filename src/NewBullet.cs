/*
 * Drives a bullet through one of two coroutine sequences chosen by the last setup call: SetBullet
 * makes a shot that flies, spins and accelerates, and SetScaleBullet one parented to a transform
 * that grows, holds and shrinks. Start runs effect growth, the bullet phase, its ending and effect
 * shrink in that order, then destroys the object unless it is particle-type. Start tests m_eType
 * on its first frame, and both setup calls set it to Tan. Each loop step waits one fixed time
 * step.
 */
using UnityEngine;
using System.Collections;

public class NewBullet : BaseBullet
{
    public ParticleEmitter effect;

    public float effectMinSize = 1f;
    public float effectMaxSize = 120f;
    public float effectSpeed = 1f;
    public GameObject objBullets;

    Vector3 position = Vector3.zero;
    Vector3 rotation = Vector3.zero;
    Vector3 scale = Vector3.one;
    float angleRate;
    float Speed;
    float speedRate;

    float ShotTime;
    float DeltaTime;

    int ScaleFrame;
    Transform parent;
    int bulletType;

    bool isStart = false;
    bool isShot = false;
    bool isDestroy = false;

    Vector3 ScreenPosition = Vector3.zero;
    /// <summary>
    /// Current effect size, shared so that HideEffect shrinks from wherever ShowEffect stopped; it
    /// starts at 1, not at effectMinSize.
    /// </summary>
    float effectTmpSize = 1f;

    public IEnumerator Start()
    {
        UITweener[] tweens = GetComponents<UITweener>();

        for (int i = 0; i < tweens.Length; ++i)
        {
            if (tweens[i] != null && !tweens[i].enabled)
            {
                tweens[i].enabled = true;
                tweens[i].Play(true);
            }
        }

        if (m_eType != eBulletType.Particle)
        {
            yield return StartCoroutine("ShowEffect");

            yield return StartCoroutine("StartBullet");

            yield return StartCoroutine("EndBullet");

            yield return StartCoroutine("HideEffect");

            DestroyNotRoot();
        }
        
        yield return null;
    }

    public IEnumerator ShowEffect()
    {
        if (effect != null)
        {
            effect.minSize = effectMinSize;
            effect.maxSize = effectMinSize;
            // Grows by effectSpeed per second of steps: with the defaults, going from 1 to 120 at
            // speed 1 takes about 119 seconds.
            while (effectTmpSize < effectMaxSize)
            {
                effectTmpSize += Time.fixedDeltaTime * effectSpeed;
                effect.minSize = effectTmpSize;
                effect.maxSize = effectTmpSize;

                yield return new WaitForSeconds(Time.fixedDeltaTime);
            }
        }

        yield return null;
    }

    public IEnumerator HideEffect()
    {
        if (effect != null)
        {
            while (effectTmpSize > effectMinSize)
            {
                effectTmpSize -= Time.fixedDeltaTime * effectSpeed;
                effect.minSize = effectTmpSize;
                effect.maxSize = effectTmpSize;

                yield return new WaitForSeconds(Time.fixedDeltaTime);
            }
        }

        yield return null;
    }

    public IEnumerator StartBullet()
    {
        if (bulletType == 0)
        {
            while (true)
            {
                // A manager with isShootBullet off ends the flight at once and spawns the hit
                // particle; with no manager the check is skipped.
                if (NewGameManager.Instance != null &&  !NewGameManager.Instance.isShootBullet)
                {
                    if(m_objParticle != null)
                    {
                        Instantiate(m_objParticle, transform.position, Quaternion.identity);
                    }
                    break;
                }

                // Forward comes from the previous step's rotation, so a nonzero angleRate bends
                // the path into a curve.
                position += transform.TransformDirection(Vector3.forward) * Speed;

                transform.localPosition = position;
                transform.localRotation = Quaternion.Euler(rotation);

                // angleRate is a fraction of a full turn per step: 0.01 adds 3.6 degrees of yaw.
                rotation += Vector3.up * ( angleRate * 360 );
                Speed += speedRate;

                ScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
                // Leaving the screen ends flight normally, so EndBullet and HideEffect still run.
                if (ScreenPosition.x < 0 ||
                    ScreenPosition.x > Screen.width ||
                    ScreenPosition.y < 0 ||
                    ScreenPosition.y > Screen.height)
                {
                    break;
                }

                yield return new WaitForSeconds(Time.fixedDeltaTime);
            }
        }
        else if (bulletType == 1)
        {
            if (objBullets != null)
            {
                // ScaleFrame + 1 steps grow the shot from zero to exactly scale: with ScaleFrame 4
                // and scale 2 the sizes are 0, 0.5, 1, 1.5, 2.
                Vector3 _scaleTmp = scale / ScaleFrame;
                objBullets.transform.localScale = Vector3.zero;

                int _frameIndex = 0;
                while (_frameIndex <= ScaleFrame)
                {
                    objBullets.transform.localScale = _scaleTmp * _frameIndex;
                    _frameIndex += 1;
                    yield return new WaitForSeconds(Time.fixedDeltaTime);
                }
            }

            if (ShotTime > 0.0f)
            {
                while (DeltaTime < ShotTime)
                {
                    DeltaTime += Time.fixedDeltaTime;
                    yield return new WaitForSeconds(Time.fixedDeltaTime);
                }
            }
            else
            {
                // A ShotTime of zero or less holds the shot forever, so Start never reaches
                // EndBullet or destruction.
                while (true)
                {
                    yield return null;
                }
            }
        }

        yield return null;
    }

    public IEnumerator EndBullet()
    {
        if (bulletType == 0)
        {

        }
        else if (bulletType == 1)
        {
            if (objBullets != null)
            {
                Vector3 _scaleTmp = scale / ScaleFrame;

                int _frameIndex = ScaleFrame;
                // Runs the growth sizes in reverse, ending at zero scale.
                while (_frameIndex >= 0)
                {
                    objBullets.transform.localScale = _scaleTmp * _frameIndex;
                    _frameIndex -= 1;
                    yield return new WaitForSeconds(Time.fixedDeltaTime);
                }
            }
        }

        yield return null;
    }

    public void SetBullet(bool _isEnemy, Vector3 _position, Vector3 _rotation, float _angleRate, float _Speed, float _speedRate, float _power)
    {
        m_eType = eBulletType.Tan;
        isEnemy = _isEnemy;
        position = _position;
        angleRate = _angleRate;
        Speed = _Speed;
        speedRate = _speedRate;
        if (!isEnemy && DataManager.Instance != null)
        {
            // Only player bullets multiply power by the SpecialPower ability, and only when a
            // DataManager exists.
            m_dwPower = _power * DataManager.Instance.getAbility(BaseAbility.eBaseAbilityType.SpecialPower);
        }
        else
        {
            m_dwPower = _power;
        }

        // Only the Y angle is kept; applying it here makes the first step fly along that heading.
        rotation = Vector3.up * _rotation.y;
        transform.localRotation = Quaternion.Euler(rotation);
        bulletType = 0;
    }

    public void SetScaleBullet(bool _isEnemy, Transform _parent, Vector3 _scale, float _time, int _ScaleFrame, float _power)
    {
        m_eType = eBulletType.Tan;
        isEnemy = _isEnemy;
        parent = _parent;
        scale = _scale;
        ShotTime = _time;
        ScaleFrame = _ScaleFrame;
        m_dwPower = _power;

        transform.parent = parent;
        // Resets local scale so the bullet matches its new parent's scale.
        transform.localScale = Vector3.one;

        bulletType = 1;
    }
}
