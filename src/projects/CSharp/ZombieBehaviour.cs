/*
 * Drives a pooled zombie's lifecycle through its ZombiePropertyCache. Awake forwards the begin and
 * hit events of every skill to _zpc.zs, and Start subscribes to health changes and death. Ready
 * resets each component for reuse, with HP looked up by stage and type. Damage flows from the
 * health change event through OnDamage to effects, _zpc.zs, the AI and the cache. Death disables
 * control, ragdolls and sinks the body, then hands the object back to the reuse manager.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ZombieBehaviour : MonoBehaviour
{
    protected ZombiePropertyCache _zpc;

    /// <summary>
    /// The object's starting layer, restored when overlaps end and on Ready.
    /// </summary>
    protected LayerMask _existingLayer;
    /// <summary>
    /// Count of TryOverlap calls not yet matched by TrySeparate.
    /// </summary>
    protected int _overlapCount = 0;

    void Awake()
    {
        _zpc = this.GetComponent<ZombiePropertyCache>();
        _existingLayer = this.gameObject.layer;

        // Init runs before the loop, so the hooks attach to the commands in skillPack.
        _zpc.skillCommander.Init();
        foreach (KeyValuePair<int, SkillCommand> pair in _zpc.skillCommander.skillPack)
        {
            pair.Value.onBeginCmd += OnAttackBegin;
            pair.Value.onHitCmd += OnHit;
        }
    }

    void Start()
    {
        _zpc.health.onChanged += OnChangedHP;
        _zpc.health.onDie += OnDie;
    }

    void OnChangedHP(Health health, int amt)
    {
        // Only decreases count as damage; increases are ignored.
        if (0 > amt)
        {
            OnDamage();
        }
        else if (0 < amt)
        {
        }
    }

    // level Range 에 준거.
    public void Ready(int initState, int stageID)
    {
        // Undoes a MonsterPass layer left over from an earlier life of this pooled object.
        if (_existingLayer != gameObject.layer)
        {
            gameObject.layer = _existingLayer;
        }
        
        _overlapCount = 0;

        // ready collider.       
        for(int i = 0; i < _zpc.colliders.Count; i++)
        {
            _zpc.colliders[i].SetActive(true);
        }
        // ready controllerCollider
        _zpc.ctrl.enabled = true;

        _zpc.motor.enabled = true;
        _zpc.motor.Ready(_zpc.pty.velocity, _zpc.pty.kbMeleeRte, _zpc.pty.kbRangeRte);

        // Max HP comes from the stage table, falling back to 10.
        int maxHP = InitialZombieHP(_zpc.pty.zombieType, stageID);
        _zpc.health.Ready(maxHP);

        _zpc.ragdollHelper.Ready();

        // Resets the animator transform that OnDie sank and shook.
        _zpc.anim.transform.localPosition = Vector3.zero;
        _zpc.anim.transform.localRotation = Quaternion.identity;
        _zpc.anim.gameObject.SetActive(true);

        _zpc.skillCommander.Ready();

        _zpc.ai.enabled = true;
        _zpc.ai.Ready(initState);

        if (null != _zpc.zs)
        {
            _zpc.zs.Ready();
        }

        _zpc.efx.Ready();

        _zpc.OnReady();
    }

    public void OnAttackBegin(SkillCommand sc)
    {
        if (null != _zpc.zs)
        {
            _zpc.zs.OnAttacked();
        }
    }

    public void OnHit(SkillCommand sc)
    {
        if (null != _zpc.zs)
        {
            _zpc.zs.OnAttackedHit();
        }
    }

    public void OnDamage()
    {
        BeHitParams beHit = _zpc.health.beHitParams;
        // Melee
        if (beHit.dmgOwner1 == GameEnums.eDamageOwnerKick &&
            beHit.dmgOwner2 != GameEnums.eDamageOwnerGrenade)
        {
            // A kick, unless tagged as a grenade, snaps the body sideways to a yaw of -90 times
            // the sign of impactDir.x, then cancels its skills.
            transform.rotation = Quaternion.Euler(0f, -90f * GHelper.CheckSign(beHit.impactDir.x), 0f);

            _zpc.skillCommander.CancelAll();
        }

        if (null != _zpc.efx)
        {
            if (beHit.dmgOwner1 == GameEnums.eDamageOwnerKick)
            {
                _zpc.efx.OnKickHitEffect();
            }
            
            _zpc.efx.OnDamaged();
        }


        if (null != _zpc.zs)
        {
            // The specific reaction for the damage owner runs before the general OnBeDamaged.
            switch (beHit.dmgOwner1)
            {
                case GameEnums.eDamageOwnerBullet:
                    _zpc.zs.OnBeShot();
                    break;
                case GameEnums.eDamageOwnerBoomerExplosion:
                    _zpc.zs.OnDamagedBoomerExplode();
                    break;
                case GameEnums.eDamageOwnerKick:
                    _zpc.zs.OnKickBeHit();
                    break;
            }

            _zpc.zs.OnBeDamaged();
        }

        _zpc.ai.OnDamaged();
        _zpc.OnDamage();
    }
        

    /// <summary>
    /// Each call raises the count; while it is positive the object sits on the MonsterPass layer.
    /// </summary>
    public void TryOverlap()
    {
        _overlapCount++;

        if(0 < _overlapCount)
        {
            if (LayerMask.NameToLayer("MonsterPass") != this.gameObject.layer)
            {
                this.gameObject.layer = LayerMask.NameToLayer("MonsterPass");
            }
        }
    }

    public void TrySeparate()
    {
        // Extra calls at zero are ignored, so the count never goes negative. The original layer
        // returns only when the last overlap is released; two overlaps followed by one separate
        // keep MonsterPass.
        if (0 >= _overlapCount)
        {
            return;
        }

        _overlapCount--;

        if (0 == _overlapCount &&
            _existingLayer != this.gameObject.layer)
        {
            this.gameObject.layer = _existingLayer;
        }        
    }

    public void OnDie()
    {
        _zpc.ai.OnDie();
        _zpc.ai.enabled = false;

        if (null != _zpc.zs)
        {
            _zpc.zs.OnDied();
        }
        _zpc.efx.OnDied();        

        _zpc.skillCommander.CancelAll();
        _zpc.motor.StopWithTweener();
        _zpc.motor.enabled = false;

        #region remove
        _zpc.ctrl.enabled = false;
        // disable collider
        for (int i = 0; i < _zpc.colliders.Count; i++)
        {
            _zpc.colliders[i].SetActive(false);
        }
        #endregion


        // Ragdoll duration is random, between 3 and 5 seconds.
        float ragdollTime = MT19937.Range(3f, 5f);

        Sequence seq = DOTween.Sequence();
        // ragdoll
        _zpc.ragdollHelper.SetRagdolled(true, true);

        // impact ragdoll
        BeHitParams beHit = _zpc.health.beHitParams;
        _zpc.ragdollHelper.AddForce(beHit.force, beHit.impactPos, beHit.impactDir);

        seq.Append(DOVirtual.DelayedCall(ragdollTime, () =>
        {
            // reverse ragdoll
            _zpc.ragdollHelper.SetRagdolled(false, false);
        }));

        // after lot of time
        seq.Join(DOVirtual.DelayedCall(1.5f, _zpc.efx.OnDisappear));

        // After the ragdoll ends, the visual sinks 0.5 units over 1.5 seconds while shaking with
        // strength 0.4875. The object therefore returns to the pool about ragdollTime plus 1.5
        // seconds after death.
        seq.Append(_zpc.anim.transform.DOMoveY(-0.5f, 1.5f).SetRelative().SetEase(Ease.InCirc));
        seq.Join(_zpc.anim.transform.DOShakeRotation(1.5f, 0.13f * 3.75f, 20, 90));

        seq.OnComplete(() =>
        {
            // Effects are restored before Disuse, so the pooled object is reused with them in
            // place.
            _zpc.efx.RestoreEffects();
            Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
        });

        _zpc.OnDie();
    }

    /// <summary>
    /// Looks up HP by stage, then by monster type; a missing stage or type returns 10.
    /// </summary>
    public static int InitialZombieHP(GameEnums monsterType, int stageID)
    {
        int result = 10;
        Dictionary<GameEnums, int> hpTbl = null;

        if (Singleton<GameMgr>.Instance.dataMgr.monsterHPTbl.TryGetValue(stageID, out hpTbl) == false)
        {
            return result;
        }

        int hp;
        if (hpTbl.TryGetValue(monsterType, out hp) == false) return result;

        return hp;
    }
}
