/*
 * Runs one timed skill on a GameObject that owns its hit colliders. TryActivate starts the
 * cooldown, the movement hold and the startup delay and raises onBeginCmd. When the delay runs
 * out, Activate turns the colliders on for lifeTime seconds and calls ActionSkill, which raises
 * onActiveCmd. While the skill is live, trigger contacts are checked through GHelper against the
 * grandparent owner and raise onHitCmd. When lifetime ends the colliders are switched off and the
 * EndSkill hook runs, which subclasses override.
 */
using System;
using UnityEngine;

public class SkillCommand : MonoBehaviour
{
    public event Action<SkillCommand> onActiveCmd = (SkillCommand a) => { };
    public event Action<SkillCommand> onBeginCmd = (SkillCommand a) => { };
    public event Action<SkillCommand> onHitCmd = (SkillCommand a) => { };

    public SkillData skillData { get; private set; }
    public float coolTime { get; private set; }
    /// <summary>
    /// True while the skill's movement hold from the last activation has not yet run out.
    /// </summary>
    public bool isHoldMove { get { return 0f < _moveHoldTime; } }

    float _moveHoldTime;
    float _delayTime;
    float _lifeTime;
    bool _isWaiting;
    bool _isLiving;
    Collider[] _colliders = new Collider[0];

    void Awake()
    {
        // Colliders are cached once and start off, so the skill cannot hit before it activates.
        _colliders = GetComponents<Collider>();
        SetColliders(false);
    }

    public void Init(SkillData thatSkillData)
    {
        skillData = thatSkillData;
    }

    /// <summary>
    /// Clears any pending start and the cooldown, and switches the hit colliders off.
    /// </summary>
    public void Ready()
    {
        Cancel();
        coolTime = 0f;
        _isLiving = false;
        SetColliders(false);
    }

    /// <summary>
    /// Fails when no data is set or the cooldown is still running. With maxCoolTime 2, the next
    /// call succeeds 2 s later.
    /// </summary>
    public virtual bool TryActivate()
    {
        if (null == skillData || 0f < coolTime)
        {
            return false;
        }

        coolTime = skillData.maxCoolTime;
        _moveHoldTime = skillData.maxMoveHoldTime;
        _delayTime = skillData.delayTime;
        _isWaiting = true;
        _isLiving = false;

        if (null != onBeginCmd)
        {
            onBeginCmd(this);
        }

        // With a delay of 0 or less, the skill goes live inside this same call instead of waiting
        // for the next Update.
        if (0f >= _delayTime)
        {
            Activate();
        }
        return true;
    }

    /// <summary>
    /// Stops only a pending start and the movement hold; a skill that is already live keeps its
    /// colliders until its lifetime ends.
    /// </summary>
    public void Cancel()
    {
        _isWaiting = false;
        _moveHoldTime = 0f;
    }

    void Update()
    {
        float dt = Time.deltaTime;

        if (0f < coolTime)
        {
            coolTime = Mathf.Max(0f, coolTime - dt);
        }
        if (0f < _moveHoldTime)
        {
            _moveHoldTime = Mathf.Max(0f, _moveHoldTime - dt);
        }

        // Waiting and living are handled in separate branches, so the lifetime starts counting on
        // the frame after Activate.
        if (_isWaiting)
        {
            _delayTime -= dt;
            if (0f >= _delayTime)
            {
                Activate();
            }
        }
        else if (_isLiving)
        {
            _lifeTime -= dt;
            if (0f >= _lifeTime)
            {
                // Colliders go off before EndSkill, so the override runs with hits already
                // stopped.
                _isLiving = false;
                SetColliders(false);
                EndSkill();
            }
        }
    }

    void Activate()
    {
        _isWaiting = false;
        _isLiving = true;
        _lifeTime = skillData.lifeTime;
        SetColliders(true);
        ActionSkill();
    }

    void SetColliders(bool flag)
    {
        foreach (Collider c in _colliders)
        {
            c.enabled = flag;
        }
    }

    protected virtual void EndSkill()
    {
    }

    public virtual void ActionSkill()
    {
        if (null != onActiveCmd)
        {
            onActiveCmd(this);
        }
    }

    /// <summary>
    /// Contacts are ignored outside the live window, even if a collider is still enabled.
    /// </summary>
    public virtual void OnTriggerEnter(Collider c)
    {
        if (false == _isLiving)
        {
            return;
        }

        // The owner is the grandparent transform. When it holds a ZombiePropertyCache the hero
        // check is never reached.
        Transform owner = transform.parent.parent;
        ZombiePropertyCache zpc = owner.GetComponent<ZombiePropertyCache>();
        if (null != zpc)
        {
            if (GHelper.CollideZombieSkill(this, zpc, c))
            {
                OnHit();
            }
            return;
        }

        HeroPropertyCache hpc = owner.GetComponent<HeroPropertyCache>();
        if (null != hpc && GHelper.CollideHeroSkill(this, hpc, c))
        {
            OnHit();
        }
    }

    void OnHit()
    {
        if (null != onHitCmd)
        {
            onHitCmd(this);
        }
    }
}
