/*
 * Per-frame driver shared by zombie AIs. Update samples the base Animator layer, writes distance
 * to the hero, knockback type and hero death into Animator parameters, works out whether the
 * zombie faces the hero, calls the subclass's ProcessAI, then raises onChangedBaseState when the
 * base state differs from last frame. Subclasses act through Ready, OnDamaged, OnDie,
 * OnGrappleRelease and ProcessAI and share _zpc and _hpc.
 */
using UnityEngine;
using System;

[Serializable]
public class ZombieAIBase : MonoBehaviour
{
    public event Action<ZombiePropertyCache, int> onChangedBaseState = (ZombiePropertyCache a, int b) => { };

    /// <summary>
    /// Full-path hashes compared against AnimatorStateInfo.fullPathHash read from layer 0.
    /// </summary>
    public static readonly int stateReady = Animator.StringToHash("Base Layer.Ready");
    public static readonly int stateIdle = Animator.StringToHash("Base Layer.Idle");
    public static readonly int stateWalk = Animator.StringToHash("Base Layer.Walk");
    public static readonly int stateWalkBackward = Animator.StringToHash("Base Layer.WalkBackward");
    public static readonly int stateMourning = Animator.StringToHash("Base Layer.Mourning");

    public static readonly int stateAttack = Animator.StringToHash("Base Layer.Attack");
    public static readonly int stateJumpAttack = Animator.StringToHash("Base Layer.JumpAttack");

    public static readonly int stateGrappleTry = Animator.StringToHash("Base Layer.GrappleTry");
    public static readonly int stateGrapple = Animator.StringToHash("Base Layer.Grapple");
    public static readonly int stateGrapple1 = Animator.StringToHash("Base Layer.Grapple1");
    public static readonly int stateGrappleRelease = Animator.StringToHash("Base Layer.GrappleRelease");

    public static readonly int stateThrow = Animator.StringToHash("Base Layer.Throw");
    public static readonly int stateBeHitMelee = Animator.StringToHash("Base Layer.BeHitMelee");

    public static readonly int stateScreamLong = Animator.StringToHash("Base Layer.ScreamLong");
    public static readonly int stateScreamShort = Animator.StringToHash("Base Layer.ScreamShort");

    public static readonly int stateSpecialMove1 = Animator.StringToHash("Base Layer.SpecialMove1");

    public static readonly int stateWalkToOppositeDirection = Animator.StringToHash("Base Layer.WalkToOppositeDirection");

    /// <summary>
    /// This state is on the upper-body layer, so it never equals the base-layer hash read in
    /// Update.
    /// </summary>
    public static readonly int stateBeHitRange = Animator.StringToHash("UpperBody Layer.BeHitRange");

    public static readonly int hashDistance = Animator.StringToHash("Distance");
    public static readonly int hashIsBeHitMelee = Animator.StringToHash("IsBeHitMelee");
    public static readonly int hashIsHeroDead = Animator.StringToHash("IsHeroDead");
    
    public static readonly int hashIsBeHitRange = Animator.StringToHash("IsBeHitRange");

    public static readonly int hashIsFaceToHero = Animator.StringToHash("IsFaceToHero");

    public static readonly int hashIsKnockBack = Animator.StringToHash("IsKnockback");

    public static readonly int hashKnockbackType = Animator.StringToHash("KnockbackType");

    public static readonly int hashIsGrapple = Animator.StringToHash("IsGrapple");

    public static readonly int hashDecHPRatePerSec = Animator.StringToHash("DecHPRatePerSec");
    public static readonly int hashDecHPRate = Animator.StringToHash("DecHPRate");


    protected AnimatorStateInfo _baseLayerInfo;
    /// <summary>
    /// Base state seen in the last Update; 0 after Ready, so the first sampled state counts as a
    /// change.
    /// </summary>
    protected int _prevBaseLayerState;

    protected int _curUpperBodyLayerState;

    public int baseLayerState
    {
        get
        {
            return _baseLayerInfo.fullPathHash;
        }
    }

    public void OnChangedBaseState()
    {
        if (null != onChangedBaseState)
            onChangedBaseState(_zpc, baseLayerState);
    }

    protected bool _isFaceToHero;

    protected ZombiePropertyCache _zpc;
    protected HeroPropertyCache _hpc;


    /// <summary>
    /// _zpc comes from the parent object, so this component must sit on a child of the
    /// ZombiePropertyCache; DownAwake runs after it is set, letting subclasses use _zpc at startup.
    /// </summary>
    private void Awake()
    {
        _zpc = transform.parent.GetComponent<ZombiePropertyCache>();

        DownAwake();
    }

    public virtual void DownAwake()
    {
    }

    public virtual void Ready(int initState)
    {
        _prevBaseLayerState = 0;
        _curUpperBodyLayerState = 0;
        _isFaceToHero = false;

        FindHeroPropertyCache();

        // Holds Distance at 999 until the first Update writes the real horizontal distance.
        _zpc.anim.SetFloat(hashDistance, 999f);
        _zpc.anim.Play(initState);
    }

    public virtual void OnDamaged()
    {

    }

    public virtual void OnDie()
    {

    }

    public virtual void OnGrappleRelease()
    {

    }

    private void Update()
    {

        // Nothing runs, ProcessAI included, until GameMgr provides a hero cache.
        if (false == FindHeroPropertyCache())
            return;

        _baseLayerInfo = _zpc.anim.GetCurrentAnimatorStateInfo(0);


        float dirX = _hpc.transform.position.x - _zpc.motor.transform.position.x;
        float distX = Mathf.Abs(dirX);

        _zpc.anim.SetFloat(hashDistance, distX);
        _zpc.anim.SetInteger(hashKnockbackType, _zpc.motor.knockbackType);
        _zpc.anim.SetBool(hashIsHeroDead, _hpc.health.IsDead());


        // True when the hero lies on the side the zombie's forward x points to, compared by
        // GHelper.CheckSign.
        _isFaceToHero = GHelper.CheckSign(dirX) == GHelper.CheckSign(_zpc.motor.transform.forward.x);

        // ProcessAI runs before _prevBaseLayerState is updated, so subclasses detect entry into a
        // state by comparing it with the current hash; moving this call below the update would
        // hide every entry.
        ProcessAI();

        if (_baseLayerInfo.fullPathHash != _prevBaseLayerState)
        {
            _prevBaseLayerState = _baseLayerInfo.fullPathHash;
            OnChangedBaseState();
        }
    }

    public virtual void ProcessAI()
    {

    }

    public bool FindHeroPropertyCache()
    {
        if (null != _hpc)
            return true;

        _hpc = Singleton<GameMgr>.Instance.heroPropertyCache;

        return null != _hpc;
    }

    /// <summary>
    /// Spins the beh transform 180° about up and sets _isFaceToHero at once, so later checks in the
    /// same frame see the new facing; Update recomputes it next frame. Returns true only when a
    /// turn happened.
    /// </summary>
    public bool TryTurnHeroDir()
    {
        if (false == _isFaceToHero)
        {
            _zpc.beh.transform.Rotate(Vector3.up, 180f);
            _isFaceToHero = true;

            return true;
        }

        return false;
    }

    public bool TryTurnHeroOppositeDir()
    {
        if(_isFaceToHero)
        {
            _zpc.beh.transform.Rotate(Vector3.up, 180f);
            _isFaceToHero = false;
            return true;
        }

        return false;
    }
}
