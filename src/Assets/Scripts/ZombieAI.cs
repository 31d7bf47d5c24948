/*
 * Holds the per-type zombie brains, which react to the base-layer animator state and to damage.
 * Each ProcessAI works in two passes. The first pass does continuous work for the current state,
 * such as turning toward or away from the hero or walking. The second runs only when the state
 * hash differs from _prevBaseLayerState, and fires one-shot actions such as activating a named
 * skill or cancelling all skills. Each OnDamaged sets the melee hit trigger for kicks and the
 * range hit trigger for other damage, only in the states that type allows.
 */
using UnityEngine;
using System;
using DG.Tweening;
/// <summary>
/// Walks toward the hero in stateWalk and attacks with Worker_Attack1; ranged hits interrupt it in
/// every state except attack.
/// </summary>
public class ZombieAIDoctor : ZombieAIBase
{
    /// <summary>
    /// Kick damage always fires the melee hit trigger; any other damage owner fires the range hit
    /// trigger unless the attack state is playing, so a ranged hit cannot cut an attack short.
    /// </summary>
    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if (_baseLayerInfo.fullPathHash != stateAttack)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    /// <summary>
    /// Called repeatedly; the first block acts on every call for the current state, the second only
    /// on the call where the state hash first differs from _prevBaseLayerState.
    /// </summary>
    public override void ProcessAI()
    {
        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk
        else if (_baseLayerInfo.fullPathHash == stateWalk)
        {
            // Scaled by Time.deltaTime so the distance walked per second does not depend on frame
            // rate.
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        // only once
        // Behaviour On my Behaviour.
        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                // Entering idle or the melee hit state clears any skill still running from the
                // previous state.
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                // Activated once on entering attack; the string selects the skill within
                // skillCommander.
                _zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
/// <summary>
/// Flees from the hero: in stateWalkToOppositeDirection it turns away and moves forward on every
/// call, and it attacks with Escaper_Attack1.
/// </summary>
public class ZombieAIEscaper : ZombieAIBase
{
    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            // Ranged hits interrupt only idle and walk; every other state plays through them.
            if (_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalk)
            {
                    _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk_to_opposite_direction
        if (_baseLayerInfo.fullPathHash == stateWalkToOppositeDirection)
        {
            // The turn runs before the move on each call, so the step uses the facing just set.
            TryTurnHeroOppositeDir();
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Escaper_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
/// <summary>
/// Retreats like the escaper and adds a jump attack. On entering stateJumpAttack it switches off Z
/// correction and gravity on the motor before activating Hunter_Attack2, and a knockback while
/// damaged switches both back on.
/// </summary>
public class ZombieAIHunter : ZombieAIBase
{
    public float jumpAttackDist = 6f;
    public float degree = 45f;

    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            // Ranged hits interrupt only idle and the retreat walk.
            if (_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalkToOppositeDirection)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }

        // Checked after the hit triggers: if the hit put the motor into knockback, gravity and Z
        // correction are restored so the motor is not left without them after a jump attack.
        if(_zpc.motor.isKnockback == true)
        {
            OnCompleteJumpAttack();            
        }
    }

    void DoJumpAttack()
    {
        // Both are switched off before the skill starts; OnCompleteJumpAttack is the counterpart
        // that turns them on again.
        _zpc.motor.SetCorrectionZ(false);
        _zpc.motor.SetGravity(false);
        
        _zpc.skillCommander.ActivateByName("Hunter_Attack2", out GCVs.FLOAT_EMPTY);
    }

    void OnCompleteJumpAttack()
    {
        _zpc.motor.SetCorrectionZ(true);
        _zpc.motor.SetGravity(true);
    }

    public override void ProcessAI()
    {
        // Pushes the facing flag into the animator on every call, so transitions that test whether
        // the zombie faces the hero see the current value.
        _zpc.anim.SetBool(hashIsFaceToHero, _isFaceToHero);

        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {            
            TryTurnHeroDir();
        }
        #endregion
        #region walk_to_opposite_direction
        else if (_baseLayerInfo.fullPathHash == stateWalkToOppositeDirection)
        {
            TryTurnHeroOppositeDir();
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        // Behaviour On my Behaviour.
        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Hunter_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region jump attack
            else if (_baseLayerInfo.fullPathHash == stateJumpAttack)
            {
                // Runs once on entering the jump attack state, like the other one-shot skill
                // activations.
                DoJumpAttack();
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
/// <summary>
/// Same walk and Worker_Attack1 pattern as the doctor, but entering idle does not cancel skills;
/// only the melee hit state does.
/// </summary>
public class ZombieAIOfficer : ZombieAIBase
{
    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            // Ranged hits interrupt every state except attack.
            if (_baseLayerInfo.fullPathHash != stateAttack)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk
        else if (_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region attack
            if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}


/// <summary>
/// Carries money that it spills as it is hurt and on death. Each hit drops a share proportional to
/// the damage taken, while keeping the running total below the carried amount. OnDie then fires the
/// remainder in about 30 equal shots. DropPropItemMoney is the only place the dropped tally grows,
/// and the loop in OnDie depends on that to end.
/// </summary>
public class ZombieAIRobber : ZombieAIBase
{
    /// <summary>
    /// Total money carried, set through SetSoftCurrency; Ready does not reset it.
    /// </summary>
    int _hadSoftCurrencyAmt = 0;
    /// <summary>
    /// Running total already spilled; reset to 0 in Ready so a reused robber starts with nothing
    /// dropped.
    /// </summary>
    int _droppedSoftCurrencyAmt = 0;
    public GameObject prefabPropItemMoney;

    /// <summary>
    /// Only the dropped tally is cleared; the carried amount stays until SetSoftCurrency is called
    /// again.
    /// </summary>
    public override void Ready(int initState)
    {
        base.Ready(initState);
        _droppedSoftCurrencyAmt = 0;
    }

    public void SetSoftCurrency(int amt)
    {
        _hadSoftCurrencyAmt = amt;
    }

    /// <summary>
    /// Adds the amount to the dropped tally first. It then takes a pooled money prop at the head
    /// bone, scales it, stores the amount on its PropItemMoney child and launches its Rigidbody
    /// with the given power.
    /// </summary>
    public void DropPropItemMoney(
        int droppedSoftCurrency,
        float scale, float power)
    {
        _droppedSoftCurrencyAmt += droppedSoftCurrency;

        Transform headTr = _zpc.boneHeadTr;
        GameObject goPropItemMoney = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabPropItemMoney, headTr.position, Quaternion.identity);
        goPropItemMoney.transform.localScale = Vector3.one * scale;

        PropItemMoney propItemMoney = goPropItemMoney.GetComponentInChildren<PropItemMoney>();
        propItemMoney.softCurrency = droppedSoftCurrency;

        Rigidbody rigid = goPropItemMoney.GetComponent<Rigidbody>();
        GHelper.ActionDropPropItem(rigid, power);
    }

    public override void OnDamaged()
    {
        // Runs the shared base handling first, then the robber's own hit triggers and money spill.
        base.OnDamaged();

        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if (_baseLayerInfo.fullPathHash != stateAttack)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }

        // dmg 만큼 드랍 돈 발사.
        int dmgedAmt = behit.dmgAmt;
        // Caps the damage at the current healthAmt, so overkill does not enlarge the spill.
        if(behit.dmgAmt > _zpc.health.healthAmt)
        {
            dmgedAmt = _zpc.health.healthAmt;
        }

        // The spill is half the carried money times the fraction of max health lost, floored.
        // Example: carrying 100 with max health 50, a 10-point hit gives floor(100 * 0.5 * 0.2) =
        // 10.
        int dropAmt = Mathf.FloorToInt(_hadSoftCurrencyAmt * 0.5f * ((float)dmgedAmt / _zpc.health.maxHealthAmt));

        // Skips zero drops and any drop that would take the dropped total up to or past the
        // carried amount, so a remainder is left for OnDie.
        if (0 < dropAmt &&
            _hadSoftCurrencyAmt > (_droppedSoftCurrencyAmt + dropAmt))
        {
            DropPropItemMoney(dropAmt, 1f, 1f);
        }
    }

    public override void OnDie()
    {
        base.OnDie();

        int dropAmt = 0;

        // Fixed at the remainder before the loop, so every shot uses the same per-shot size.
        dropAmt = _hadSoftCurrencyAmt - _droppedSoftCurrencyAmt;
        // Ends because each pass drops at least 1 and DropPropItemMoney adds it to
        // _droppedSoftCurrencyAmt.
        while (_droppedSoftCurrencyAmt < _hadSoftCurrencyAmt)
        {
            // 30발로 나눠 드랍.
            int newDropAmt = dropAmt / 30;
            // A remainder under 30 gives a size of 0, and the last shot may overshoot; both cases
            // drop whatever is left. Example: carrying 105 with 40 dropped leaves 65, so 32 shots
            // of 2 reach 104 and one shot of 1 follows. A remainder of 29 goes out as a single
            // shot of 29.
            if (0 >= newDropAmt ||
                _hadSoftCurrencyAmt < (newDropAmt + _droppedSoftCurrencyAmt))
            {
                newDropAmt = _hadSoftCurrencyAmt - _droppedSoftCurrencyAmt;
            }

            // Death shots are scaled larger and thrown harder than the spills on a hit.
            DropPropItemMoney(newDropAmt, 1.2f, 1.7f);
        }
    }

    public override void ProcessAI()
    {
        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk_to_opposite_direction
        else if (_baseLayerInfo.fullPathHash == stateWalkToOppositeDirection)
        {
            TryTurnHeroOppositeDir();
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
/// <summary>
/// Same walk, idle-cancel and Worker_Attack1 pattern as the walker; ranged hits interrupt every
/// state except attack.
/// </summary>
public class ZombieAIRunner : ZombieAIBase
{
    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if (_baseLayerInfo.fullPathHash != stateAttack)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk
        else if (_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            }
                #endregion
                #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
                #endregion
            }
        }
}
/// <summary>
/// Walks and attacks with Tanker_Attack1; ranged hits interrupt only idle and walk, so it plays
/// through them in any other state.
/// </summary>
public class ZombieAITanker : ZombieAIBase
{
    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if (_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalk)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk
        else if (_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion
        // Behaviour On my Behaviour.
        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Tanker_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region eFsm_be_hit_melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
/// <summary>
/// Has a melee attack (Thrower_Attack1) and a throw (Thrower_Attack2), and can walk forward or
/// backward. The projectile is spawned from the throw skill's activation callback, not from
/// ProcessAI directly.
/// </summary>
public class ZombieAIThrower : ZombieAIBase
{
    public GameObject prefabThrowerProjectile = null;
    /// <summary>
    /// Height added to the hero's position when aiming a throw.
    /// </summary>
    public float ty = 0.5f;
    public float vx = 3f;

    /// <summary>
    /// Hooks TryThrow to Thrower_Attack2, so activating that skill on entering stateThrow spawns
    /// the projectile; if the skill is not found, no throw happens.
    /// </summary>
    private void Start()
    {
        // animation event에서는 이런 skill의 접근이 불가능. (skill이 아직 cmd화 되지 않아 접근할 skill이 존재하지 않기 때문)
        // 그래서 어쩔수 없이 이방법을 사용.
        SkillCommand sc = _zpc.skillCommander.GetSkillCommand<SkillCommand>("Thrower_Attack2");
        if (null != sc)
        {
            sc.onActiveCmd += TryThrow;
        }
    }

    public override void Ready(int initState)
    {
        base.Ready(initState);
    }

    /// <summary>
    /// Does nothing while no hero is cached. Otherwise it takes a pooled projectile and registers
    /// it with parentMgr. It readies it with the skill data, a start point at the right hand and
    /// the zombie's max health, then throws it at the hero's position raised by ty.
    /// </summary>
    void TryThrow(SkillCommand sc)
    {
        if (null != Singleton<GameMgr>.Instance.heroPropertyCache)
        {
            GameObject goProjectile = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabThrowerProjectile, transform.position, Quaternion.identity);
            Vector3 beginPos = _zpc.boneRightHandTr.position;
            // z축 좌표 수정.
            beginPos.z = _zpc.transform.position.z;
            ThrowerProjectile projectile = goProjectile.GetComponent<ThrowerProjectile>();
            Singleton<GameMgr>.Instance.parentMgr.OnCreateThrowProjectile(projectile);
            projectile.Ready(sc.skillData, beginPos, _zpc.health.maxHealthAmt);

            Vector3 targetPos = Singleton<GameMgr>.Instance.heroPropertyCache.transform.position;
            // 조금 높여준다.

            targetPos.y += ty;

            projectile.TryThrowToTarget(targetPos, vx);
        }
    }

    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        { 
            // Ranged hits interrupt only idle, walk and walk backward.
            if (_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalk ||
                _baseLayerInfo.fullPathHash == stateWalkBackward)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        _zpc.anim.SetBool(hashIsFaceToHero, _isFaceToHero);

        #region idle
        if (_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk
        else if (_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion
        #region walk_backward
        else if (_baseLayerInfo.fullPathHash == stateWalkBackward)
        {
            _zpc.motor.MoveBackward(Time.deltaTime);
        }
        #endregion

        // Behaviour On my Behaviour.
        if (_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if (_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if (_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Thrower_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region throw
            else if (_baseLayerInfo.fullPathHash == stateThrow)
            {
                // Activating this skill is what triggers TryThrow through the hook added in Start.
                _zpc.skillCommander.ActivateByName("Thrower_Attack2", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
/// <summary>
/// Baseline zombie: turns toward the hero in idle, walks forward in stateWalk and attacks with
/// Worker_Attack1; ranged hits interrupt only idle and walk.
/// </summary>
public class ZombieAIWalker : ZombieAIBase
{
    public override void OnDamaged()
    {
        BeHitParams behit = _zpc.health.beHitParams;
        // Melee

        if (behit.dmgOwner1 == GameEnums.eDamageOwnerKick)
        {
            _zpc.anim.SetTrigger(hashIsBeHitMelee);
        }
        // Range        
        else if (behit.dmgOwner1 != GameEnums.eDamageOwnerKick)
        {
            if (_baseLayerInfo.fullPathHash == stateIdle ||
                _baseLayerInfo.fullPathHash == stateWalk)
            {
                _zpc.anim.SetTrigger(hashIsBeHitRange);
            }
        }
    }

    public override void ProcessAI()
    {
        #region idle
        if(_baseLayerInfo.fullPathHash == stateIdle)
        {
            TryTurnHeroDir();
        }
        #endregion
        #region walk
        else if(_baseLayerInfo.fullPathHash == stateWalk)
        {
            _zpc.motor.MoveForward(Time.deltaTime);
        }
        #endregion

        if(_prevBaseLayerState != _baseLayerInfo.fullPathHash)
        {
            #region idle
            if(_baseLayerInfo.fullPathHash == stateIdle)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
            #region attack
            else if(_baseLayerInfo.fullPathHash == stateAttack)
            {
                _zpc.skillCommander.ActivateByName("Worker_Attack1", out GCVs.FLOAT_EMPTY);
            }
            #endregion
            #region be hit melee
            else if (_baseLayerInfo.fullPathHash == stateBeHitMelee)
            {
                _zpc.skillCommander.CancelAll();
            }
            #endregion
        }
    }
}
