/*
 * Base movement for battle characters driven through a CharacterController. Ready resets all
 * motion state and records the current Z as the lane. Each FixedUpdate first runs the knockback
 * timer, then calls the subclass's UpdateMove, then pulls the body back onto that lane. Knockback
 * and other horizontal pushes run as DOTween tweens whose steps go through the controller, so
 * collisions still apply; only one tween is kept in _curTweener, and starting a new knockback
 * kills the old one.
 */
using DG.Tweening;
using UnityEngine;

public abstract class MotorBase : MonoBehaviour
{
    /// <summary>
    /// Knockback kinds stored in knockbackType; melee picks the melee rate and any other value
    /// picks the range rate.
    /// </summary>
    public const int knockbackNone = 0;
    public const int knockbackMelee = 1;
    public const int knockbackRange = 2;

    protected CharacterController _ctrl;
    protected Vector3 cachedMove;
    protected float cachedGravityY;
    protected float gravity;
    protected float minGravityY = -0.05f;
    protected float moveSpeedX;
    protected float moveSpeedY;
    protected Tweener _curTweener;

    public bool isGravity { get; protected set; }
    public bool isGrounded { get; protected set; }
    public bool isKnockback { get; protected set; }
    public int walkDir { get; protected set; }
    public int knockbackType { get; protected set; }
    public int ignoreKnockbackCnt { get; protected set; }

    float _kbMeleeRate = 1f;
    float _kbRangeRate = 1f;
    float _knockbackHoldTime;
    bool _isCorrectionZ = true;
    float _laneZ;

    /// <summary>
    /// Ready also fetches the controller when it is still null, so it can run before Awake.
    /// </summary>
    void Awake()
    {
        _ctrl = GetComponent<CharacterController>();
    }

    public void Ready(float velocity, float kbMeleeRate = 1f, float kbRangeRate = 1f)
    {
        if (null == _ctrl)
        {
            _ctrl = GetComponent<CharacterController>();
        }

        TweenerStop();

        moveSpeedX = velocity;
        moveSpeedY = 0f;
        _kbMeleeRate = kbMeleeRate;
        _kbRangeRate = kbRangeRate;
        // Gravity is read from the shared config on every Ready, so config changes apply on the
        // next reset.
        gravity = Singleton<GameMgr>.Instance.dataMgr.conf.gravity;
        cachedMove = Vector3.zero;
        cachedGravityY = 0f;

        isGravity = true;
        isGrounded = true;
        isKnockback = false;
        knockbackType = knockbackNone;
        _knockbackHoldTime = 0f;
        walkDir = 0;
        ignoreKnockbackCnt = 0;

        _isCorrectionZ = true;
        // The lane Z is the Z at reset time; FixedUpdate keeps moving the body back to it while
        // correction is on.
        _laneZ = transform.position.z;
    }

    public abstract void UpdateMove(float deltaTime);

    /// <summary>
    /// The hold timer counts down only once the knockback tween is done, so the hero stays knocked
    /// back for about knockBackTime plus knockBackHoldTime (for example 0.2 s + 0.3 s = 0.5 s).
    /// </summary>
    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        if (isKnockback && false == IsTweening())
        {
            _knockbackHoldTime -= dt;
            if (0f >= _knockbackHoldTime)
            {
                isKnockback = false;
                knockbackType = knockbackNone;
            }
        }

        UpdateMove(dt);

        // The Z fix goes through the controller, so collisions apply to it, and it is skipped
        // while the controller is off or SetCorrectionZ(false) is set.
        if (_isCorrectionZ && null != _ctrl && _ctrl.enabled && _laneZ != transform.position.z)
        {
            _ctrl.Move(new Vector3(0f, 0f, _laneZ - transform.position.z));
        }
    }

    public bool IsTweening()
    {
        return null != _curTweener && false == _curTweener.IsComplete();
    }

    public void TweenerStop()
    {
        if (null != _curTweener)
        {
            _curTweener.Kill();
            _curTweener = null;
        }
    }

    /// <summary>
    /// Tweens an absolute X from the start value to start + dist and moves by the difference at
    /// each step, so obstacles can cut the motion short. While the controller is disabled the steps
    /// are dropped but the tween keeps running.
    /// </summary>
    public Tweener TweenerPositionX(float dist, float time)
    {
        float beginX = transform.position.x;
        return DOTween.To(x =>
        {
            if (null != _ctrl && _ctrl.enabled)
            {
                _ctrl.Move(new Vector3(x - transform.position.x, 0f, 0f));
            }
        }, beginX, beginX + dist, time);
    }

    /// <summary>
    /// Drops any cached move and ends knockback at once, unlike TweenerStop, which only kills the
    /// tween.
    /// </summary>
    public void StopWithTweener()
    {
        TweenerStop();
        cachedMove = Vector3.zero;
        isKnockback = false;
        knockbackType = knockbackNone;
    }

    public void SetIgnoreKnockbackCnt(int cnt)
    {
        // Negative counts are clamped to 0; any positive count blocks every knockback.
        ignoreKnockbackCnt = Mathf.Max(0, cnt);
    }

    public void SetCorrectionZ(bool flag)
    {
        _isCorrectionZ = flag;
    }

    public void SetGravity(bool flag)
    {
        isGravity = flag;
    }

    /// <summary>
    /// Distance = power × rate × knockFactor. For example, power 2, rate 0.5 and factor 1.5 give
    /// 1.5 units, multiplied by GHelper.CheckSign(dirX). Nothing happens when the distance is 0 or
    /// less.
    /// </summary>
    public void Knockback(float power, float dirX, int type)
    {
        if (0 < ignoreKnockbackCnt || false == enabled)
        {
            return;
        }

        Conf conf = Singleton<GameMgr>.Instance.dataMgr.conf;
        float rate = (knockbackMelee == type) ? _kbMeleeRate : _kbRangeRate;
        float dist = power * rate * conf.knockFactor;
        if (0f >= dist)
        {
            return;
        }

        TweenerStop();
        isKnockback = true;
        knockbackType = type;
        _knockbackHoldTime = conf.knockBackHoldTime;
        // OnComplete clears the tweener, so IsTweening turns false and the hold timer in
        // FixedUpdate can start.
        _curTweener = TweenerPositionX(GHelper.CheckSign(dirX) * dist, conf.knockBackTime).SetEase(Ease.OutCirc).OnComplete(() => _curTweener = null);
    }
}
