/*
 * Turns input and game events into hero actions. Public Try methods check the status bitmask, and
 * several refuse while eHeroFlagNotActed is set. They then call the motor, weapons, skill
 * commander or animator. Handlers registered in Awake and Ready react to melee, health, jump and
 * fire events by updating status, effects and mission or result records. Ready reads prop and lv,
 * so SetPropertyWithLv must come first. The key and touch handlers only forward virtual key states
 * to the key commander, and the stand flag gates the survival timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class HeroBehaviour : MonoBehaviour
{
    private HeroPropertyCache _hpc;

    /// <summary>
    /// Pressed state of left touch [0] and right touch [1], so repeated down or up touches forward
    /// only one key event each.
    /// </summary>
    private bool[] touchesDir = new bool[2];

    /// <summary>
    /// Seconds counted while the stand flag is set; Ready resets it to zero.
    /// </summary>
    public float survivalTime { get; private set; }

    public Transform trNormalWeaponPivot;
    public Transform trSGWeaponPivot;

    /// <summary>
    /// Release presses left before a grapple breaks; TryGrapple sets it and TryGrappleRelease
    /// counts it down.
    /// </summary>
    private int _cntGrappleRelease;
    /// <summary>
    /// Bit flags combined with | and removed with &amp; ~.
    /// </summary>
    private HeroStatus _heroStatus;
    /// <summary>
    /// The single zombie currently holding the hero; while non-null, a second grapple is refused.
    /// </summary>
    private ZombiePropertyCache _grapplingZPC;
    /// <summary>
    /// Dash distance and duration passed to the motor, and how long after the dash starts damage
    /// stays ignored.
    /// </summary>
    public float _dashDist = 4.0f;
    public float _dashTime = 0.55f;
    public float _dashInvincibleTime = 0.1f;

    void Awake()
    {
        _hpc = GetComponent<HeroPropertyCache>();

        // Skill commands must exist before the lookups below, so Init runs first.
        _hpc.skillCommander.Init();

        // When the GrappleRelease skill activates, OnGrappleRelease ends the current grapple;
        // TryGrappleRelease is what activates it.
        var grappleReleaseSkillCmd = _hpc.skillCommander.GetSkillCommand<SkillCommand>("GrappleRelease");
        if (null != grappleReleaseSkillCmd)
        {
            grappleReleaseSkillCmd.onActiveCmd += OnGrappleRelease;
        }

        // 스킬
        var gameMgr = Singleton<GameMgr>.Instance;
        var savedData = gameMgr.savedData;

        // The grenade skill is readied only when a throw slot is equipped, that item is found in
        // the inventory and the skill exists. Any missing step ends Awake early.
        var skSK = savedData.GetEquipmentSlot(GameEnums.eSlotThrow);
        if (string.IsNullOrEmpty(skSK))
        {
            return;
        }
        var skInvItem = gameMgr.savedData.FindInvItemBySK(skSK);
        if (null == skInvItem)
        {
            return;
        }
        var throwGrenade = _hpc.skillCommander.GetSkillCommand<SkillThrowGrenade>("ThrowGrenade");
        if (null == throwGrenade)
        {
            return;
        }

        throwGrenade.ReadyThrowGrenade(_hpc, skInvItem);
    }

    void OnEnable()
    {
        // Starts the survival-time loop each time the component is enabled.
        StartCoroutine(UpdateSurvivalTimeTask());
    }

    /// <summary>
    /// Coroutine that prepares the hero for a stage. It resets survival time and status, then loads
    /// melee, health and motor, readies the subsystems, and waits for the holster's Beginning
    /// before calling _hpc.OnReady.
    /// </summary>
    public IEnumerator Ready()
    {
        survivalTime = 0;

        _heroStatus = HeroStatus.eHeroStatusStand;

        // 근접무기 초기화
        var equippedSerialKey = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(GameEnums.eSlotMeleePrimary);
        // Expects the primary melee slot to hold an item that is found in the inventory; that
        // item's ID sets the melee weapon's properties.
        var equippedInvItem = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(equippedSerialKey);
        _hpc.meleeWpn.SetPropertyByID(equippedInvItem.itemID);
        _hpc.meleeWpn.onBegin += OnKick;
        _hpc.meleeWpn.onEnd += OnKicked;
        _hpc.meleeWpn.onResult += OnKickResult;

        // 체력 초기화
        var heroHealthAmt = _hpc.prop.hp + _hpc.lv.health;
        // Max health is base hp plus the level bonus plus any ExHP buff, e.g. 100 + 20 + 30 = 150.
        var buffExHP =  _hpc.heroBuff.GetBuff<BuffExHP>(HeroBuffTypes.eExHP);
        if (null != buffExHP)
        {
            heroHealthAmt += buffExHP.addedHealth;
        }
        _hpc.health.Ready(heroHealthAmt);
        _hpc.health.onChanged += OnChangedHP;
        _hpc.health.onDie += OnDie;

        // 무브 초기화
        _hpc.motor.Ready(_hpc.prop.velRun);
        // Jump heights come from prop, so both the first and second jump follow the configured
        // hero.
        _hpc.motor.SetJumpHeight(_hpc.prop.jump1Height, _hpc.prop.jump2Height);
        _hpc.motor.onJump += OnJump;
        _hpc.motor.onJumped += OnJumped;

        _hpc.skillCommander.Ready();
        _hpc.ragdollHelper.Ready();
        _hpc.stateMachine.Ready();

        // OnReady is signalled only after the holster coroutine completes.
        yield return StartCoroutine(_hpc.holster.Beginning());

        _hpc.OnReady();
    }

    /// <summary>
    /// Ready reads prop and lv, so call this first.
    /// </summary>
    public void SetPropertyWithLv(HeroProperty prop, HeroLv heroLv)
    {
        _hpc.prop = prop;
        _hpc.lv = heroLv;
    }

    public bool HasStatus(HeroStatus state)
    {
        // True if any bit of state is set, so a combined mask such as Kick | Throw matches either
        // flag.
        return 0 != (_heroStatus & state);
    }

    public void IncludeStatus(HeroStatus status)
    {
        _heroStatus |= status;
    }

    public void RemoveStatus(HeroStatus status)
    {
        _heroStatus &= ~status;
    }

    #region 체력 변화

    /// <summary>
    /// The sign of amt picks damage or heal; zero does nothing.
    /// </summary>
    void OnChangedHP(Health health, int amt)
    {
        if (0 > amt)
        {
            OnDamage();
        }
        else if (0 < amt)
        {
            OnHeal();
        }
    }

    #endregion

    /// <summary>
    /// Refused while the not-acted flag is set; otherwise the motor decides.
    /// </summary>
    public bool TryJump()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }
        return _hpc.motor.TryJump();
    }

    public bool TryKick()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }

        // A kick cannot start during another kick or during a throw.
        if (HasStatus(HeroStatus.eHeroStatusKick | HeroStatus.eHeroStatusThrow))
            return false;

        return _hpc.meleeWpn.TryKick();
    }

    /// <summary>
    /// Melee begin handler: marks the kick and delays the ranged weapon by the melee weapon's
    /// rangeDelayTime. The kick animation and effect play only when the hero is not jumping.
    /// </summary>
    void OnKick()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return;
        }

        // OnKicked clears this when the melee weapon ends the kick.
        IncludeStatus(HeroStatus.eHeroStatusKick);

        _hpc.holster.curRngWpn.SetDelayTimeByMelee(_hpc.meleeWpn.property.rangeDelayTime);

        if (false == _hpc.motor.IsJumping())
        {
            if (_hpc.meleeWpn.IsFront())
            {
                _hpc.anim.SetTrigger(HeroStateMachine.hashIsAttackKick);
            }
            _hpc.efx.OnEffectKick();
        }

        if (null != _hpc.hs)
        {
            _hpc.hs.OnKick();
        }

        Singleton<GameMgr>.Instance.missionMgr.WriteAboutControl(GameEnums.eControlKick);
    }

    void OnKicked()
    {
        RemoveStatus(HeroStatus.eHeroStatusKick);
    }

    void OnKickResult(GameEnums target, GameObject goTarget)
    {
        Singleton<GameMgr>.Instance.missionMgr.WriteAboutKickZombie(target);
    }

    /// <summary>
    /// Looked up on first use; if the skill is missing it stays null and is looked up again on the
    /// next call.
    /// </summary>
    SkillThrowGrenade cachedThrowGrenade;
    public bool IsAbleToThrow()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }

        if (null == cachedThrowGrenade)
        {
            cachedThrowGrenade = _hpc.skillCommander.GetSkillCommand<SkillThrowGrenade>("ThrowGrenade");
        }

        if (null == cachedThrowGrenade)
        {
            return false;
        }
        return cachedThrowGrenade.canThrow;
    }

    public bool TryThrow()
    {
        if (false == IsAbleToThrow())
        {
            return false;
        }
        // The melee grenade skill, the throw flag, the animation and the trigger release follow
        // only a successful ThrowGrenade activation.
        if (_hpc.skillCommander.ActivateByName("ThrowGrenade", out GCVs.FLOAT_EMPTY))
        {
            _hpc.skillCommander.ActivateByName("ThrowGrenadeMelee", out GCVs.FLOAT_EMPTY); 
            IncludeStatus(HeroStatus.eHeroStatusThrow);
            _hpc.anim.SetTrigger(HeroStateMachine.hashIsAttackGrenade);
            TryFireRelease();

            Singleton<GameMgr>.Instance.resultMgr.CountControl(GameEnums.eControlThrow);
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutControl(GameEnums.eControlThrow);
            _hpc.OnThrow();
        }
        // Returns true once IsAbleToThrow passes, even when activation fails.
        return true;
    }

    /// <summary>
    /// Clears the throw flag set by TryThrow, which also lets TryKick run again.
    /// </summary>
    public void EndThrowGrenade()
    {
        RemoveStatus(HeroStatus.eHeroStatusThrow);
    }

    void OnJump()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return;
        }

        _hpc.efx.OnEffectJump();

        // A jump resets the melee cooldown, so a kick is available straight after jumping.
        if (false == _hpc.meleeWpn.CanUse())
        {
            _hpc.meleeWpn.ResetCoolTime();
        }

        Singleton<GameMgr>.Instance.missionMgr.WriteAboutControl(GameEnums.eControlJump);
    }

    void OnJumped()
    {
        _hpc.efx.OnEffectJumped();
    }

    /// <summary>
    /// Death handler: releases the trigger, stops movement, and swaps stand for death, which stops
    /// survivalTime. It then ragdolls the body with the last hit's force and logs the stage and the
    /// rounded x position.
    /// </summary>
    void OnDie()
    {
        TryFireRelease();
        _hpc.motor.StopWithTweener();

        if (null != _hpc.hs)
        {
            _hpc.hs.OnDeath();
        }

        IncludeStatus(HeroStatus.eHeroStatusDeath);
        RemoveStatus(HeroStatus.eHeroStatusStand);
        _hpc.ragdollHelper.SetRagdolled(true, true);
        var beHitParams = _hpc.health.beHitParams;
        _hpc.ragdollHelper.AddForce(beHitParams.force, beHitParams.impactPos, beHitParams.impactDir);

        Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "HeroDie", Singleton<GameMgr>.Instance.savedData.currentStageID.ToString(), Mathf.RoundToInt(_hpc.motor.transform.position.x));
        _hpc.OnDie();
    }

    /// <summary>
    /// Restores the hero after death. Status is replaced by stand alone, which clears death and
    /// every other flag.
    /// </summary>
    public void Revive()
    {
        _heroStatus = HeroStatus.eHeroStatusStand;

        // isDead is cleared before healing.
        _hpc.health.isDead = false;
        _hpc.health.Heal(_hpc.health.maxHealthAmt);
        // Only non-disposable buffs are Reset.
        _hpc.heroBuff.ForEach(
            (Buff buff) =>
            {
                if (false == buff.disposable)
                {
                    buff.Reset();
                }
            }
        );
        _hpc.efx.OnEffectRevival();

        _hpc.ragdollHelper.Ready();
        _hpc.stateMachine.Ready();

        // Magazines are loaded at full rate, then the weapon animation is rebuilt from the current
        // gun's type.
        _hpc.holster.LoadByRate(1.0f, true);
        var gunPropertyEnums = _hpc.holster.curRngWpn.weaponData.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);
        _hpc.holster.ChangeWeaponAnim(gunPropertyEnums);

        _hpc.skillCommander.ActivateByName("Revive", out GCVs.FLOAT_EMPTY);

        // The grenade supply is refilled when the throw skill exists.
        var skillThrowGrenade = _hpc.skillCommander.GetSkillCommand<SkillThrowGrenade>("ThrowGrenade");
        if (null != skillThrowGrenade)
        {
            skillThrowGrenade.Refill();
        }

        Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "HeroRevive", Singleton<GameMgr>.Instance.savedData.currentStageID.ToString(), 0);

        Singleton<GameMgr>.Instance.resultMgr.CountControl(GameEnums.eControlRevive);
        
        _hpc.OnRevive();
    }

    /// <summary>
    /// Subscribed to each ranged weapon's onFire through OnCreatedWeapon; it also runs a camera
    /// action chosen by the gun type.
    /// </summary>
    public void OnFire()
    {
        _hpc.stateMachine.OnFire();
        Singleton<GameMgr>.Instance.missionMgr.WriteAboutControl(GameEnums.eControlFire);
        
        GameEnums gun = _hpc.holster.curRngWpn.weaponData.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);
        Singleton<GameMgr>.Instance.cameraMgr.DoAction(gun);

        _hpc.OnFire();
    }

    private void OnDamage()
    {
        _hpc.efx.OnEffectDamage();
        _hpc.anim.SetTrigger(HeroStateMachine.hashIsBeHitRange);
        if (null != _hpc.hs)
        {
            _hpc.hs.OnDamaged();
        }
        Singleton<GameMgr>.Instance.cameraMgr.DoAction(GameEnums.eActionCameraDamage);
    }

    #region 유틸

    /// <summary>
    /// Starts a grapple by one zombie and refuses if another already holds the hero. amt is how
    /// many TryGrappleRelease calls break free.
    /// </summary>
    public bool TryGrapple(ZombiePropertyCache zpc, float dist, int amt)
    {
        if (null != _grapplingZPC)
        {
            return false;
        }
        _grapplingZPC = zpc;
        _cntGrappleRelease = amt;
        IncludeStatus(HeroStatus.eHeroStatusBeGrapple);

        _hpc.motor.TweenerStop();
        _hpc.motor.TryMoveStop();
        // Raises the knockback-ignore counter; TryUnGrapple lowers it by one, keeping the count
        // balanced.
        _hpc.motor.SetIgnoreKnockbackCnt(_hpc.motor.ignoreKnockbackCnt + 1);

        // Turns the hero toward the zombie and moves it to stand dist away on the side the zombie
        // faces. Example: zombie at x 10 facing -x, dist 1.5, hero at 7 gives a move of 10 - 7 -
        // 1.5 = 1.5, ending at 8.5.
        if (0 >= GHelper.CheckSign(zpc.transform.forward.x))
        {
            transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0);
            _hpc.ctrl.Move(
                new Vector3(zpc.transform.position.x - transform.position.x - dist, 0.0f, 0.0f)
            );
        }
        else
        {
            transform.rotation = Quaternion.Euler(0.0f, -90.0f, 0);
            _hpc.ctrl.Move(
                new Vector3(zpc.transform.position.x - transform.position.x + dist, 0.0f, 0.0f)
            );
        }

        // Key state is cleared when the hero is grabbed.
        _hpc.keyCommander.ClearKeys();

        return true;
    }

    public void TryUnGrapple(ZombiePropertyCache ownerZPC)
    {
        // Only the zombie that grabbed the hero can end the grapple. The field is cleared before
        // that zombie's OnGrappleRelease is called.
        if (null != _grapplingZPC && _grapplingZPC == ownerZPC)
        {
            RemoveStatus(HeroStatus.eHeroStatusBeGrapple);
            _hpc.motor.SetIgnoreKnockbackCnt(_hpc.motor.ignoreKnockbackCnt - 1);

            var zombieAI = _grapplingZPC.ai;
            _grapplingZPC = null;
            zombieAI.OnGrappleRelease();
        }
    }

    /// <summary>
    /// Each call spends one release press. The call that reaches zero activates the GrappleRelease
    /// skill, whose handler ends the grapple, and plays the release animation. Example: amt 3
    /// breaks free on the third call. With no count left it does nothing, and it returns true
    /// either way.
    /// </summary>
    public bool TryGrappleRelease()
    {
        if (0 < _cntGrappleRelease)
        {
            --_cntGrappleRelease;
            if (0 >= _cntGrappleRelease)
            {
                _cntGrappleRelease = 0;
                _hpc.skillCommander.ActivateByName("GrappleRelease", out GCVs.FLOAT_EMPTY);
                _hpc.anim.SetTrigger(HeroStateMachine.hashIsReleaseGrapple);
            }
        }
        return true;
    }

    /// <summary>
    /// Fires through the GrappleRelease skill's onActiveCmd; it passes the current holder, so the
    /// match in TryUnGrapple succeeds.
    /// </summary>
    public void OnGrappleRelease(SkillCommand skillCommand)
    {
        TryUnGrapple(_grapplingZPC);
    }

    public bool TryFirePress()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }
        return _hpc.holster.curRngWpn.TryPress();
    }

    public bool TryFireRelease()
    {
        // Not gated by status, so fire can be released even while actions are blocked.
        return _hpc.holster.curRngWpn.TryRelease();
    }

    public bool TryReload()
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }
        var ret = _hpc.holster.curRngWpn.TryReload(false);
        if (ret)
        {
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutControl(GameEnums.eControlReload);
        }
        return ret;
    }

    public bool TrySwap()
    {
        // 순서대로 다음 무기 장착
        bool changed = _hpc.holster.NextDrawWeapon();
        // The swap control is recorded only when the weapon actually changed.
        if (changed)
        {
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutControl(GameEnums.eControlSwap);
        }
        return changed;
    }

    /// <summary>
    /// Dash timeline with the defaults: damage is ignored from the start until 0.1 s, OnDashed runs
    /// at half of _dashTime (0.275 s), and the dash flag clears at 0.55 s. dashDir goes straight to
    /// the motor.
    /// </summary>
    public bool TryDash(int dashDir)
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }
        _hpc.motor.TryDash(_dashDist, _dashTime, dashDir);
        TryFireRelease();

        _hpc.anim.SetTrigger(HeroStateMachine.hashIsSilding);

        IncludeStatus(HeroStatus.eHeroStatusDash);
        _hpc.colliderDamage.SetIgnore(true);
        DOVirtual.DelayedCall(_dashInvincibleTime, OnDashing);
        DOVirtual.DelayedCall(_dashTime - _dashTime*0.5f, OnDashed);
        DOVirtual.DelayedCall(_dashTime, OnDashFinish);
        return true;
    }

    void OnDashing()
    {
        _hpc.colliderDamage.SetIgnore(false);
    }

    void OnDashed()
    {
    }

    void OnDashFinish()
    {
        RemoveStatus(HeroStatus.eHeroStatusDash);
    }

    /// <summary>
    /// Movement is refused while actions are blocked, while the melee weapon is held, or while a
    /// skill holds movement.
    /// </summary>
    public bool TryMovePress(int dir)
    {
        if (HasStatus(HeroStatus.eHeroFlagNotActed))
        {
            return false;
        }

        if (_hpc.meleeWpn.isHold)
        {
            return false;
        }

        if (_hpc.skillCommander.isHoldMove)
        {
            return false;
        }

        _hpc.motor.TryMove(dir);

        return true;
    }

    public bool TryMoveStop()
    {
        _hpc.motor.TryMoveStop();

        return true;
    }
    
    #endregion

    void OnHeal()
    {
        if (null != _hpc.hs)
        {
            _hpc.hs.OnHealed();
        }
    }

    /// <summary>
    /// Riding makes the hero invincible, stops and disables the motor, and turns off controller
    /// collisions; GetOffBike undoes each step.
    /// </summary>
    public void GetOnBike()
    {
        IncludeStatus(HeroStatus.eHeroStatusRiding);
        _hpc.health.isInvincible = true;
        _hpc.motor.StopWithTweener();
        _hpc.motor.enabled = false;
        _hpc.ctrl.detectCollisions = false;
    }

    public void GetOffBike()
    {
        RemoveStatus(HeroStatus.eHeroStatusRiding);
        // Detaches from any parent and faces +x on dismount.
        transform.parent = null;
        _hpc.ctrl.detectCollisions = true;
        _hpc.motor.enabled = true;
        _hpc.health.isInvincible = false;
        transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0);
    }

    /// <summary>
    /// Adds frame time only while stand is set, so time spent dead is not counted.
    /// </summary>
    IEnumerator UpdateSurvivalTimeTask()
    {
        while(true)
        {
            if(HasStatus(HeroStatus.eHeroStatusStand))
            {
                survivalTime += Time.deltaTime;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Callback form: turns the item's boost property into a buff and applies it. Returns false
    /// when the item has no data or no buff maps to its boost type.
    /// </summary>
    public bool ConsumeBoostItem(IReadOnlyInvItem invItem)
    {
        var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(invItem.itemID);
        if(null == itemData)
        {
            return false;
        }
        var boostEnum = itemData.GetPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd);
        var buff = BuffFactory.CreateByGameEnums(boostEnum);
        if(null != buff)
        {
            _hpc.heroBuff.ApplyBuff(buff);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Consumes every boost item in the saved inventory, lowest item id first. A mission use is
    /// recorded for each item that ConsumeItem reports as consumed.
    /// </summary>
    public void ConsumeBoostItem()
    {
        // 인벤 복사
        var invItems = new List<InvItem>();
        // Boost items are gathered into a separate list before any of them is consumed.
        foreach(var invItem in Singleton<GameMgr>.Instance.savedData.invs)
        {
            var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(invItem.id);
            if (null == itemData)
            {
                continue;
            }
            var hasBoost = itemData.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd);
            if (false == hasBoost)
            {
                continue;
            }

            invItems.Add(invItem);
        }

        // Sorts ascending by id; equal ids compare as 0.
        invItems.Sort((invItemA, invItemB) => 
        {
            if (invItemA.id > invItemB.id)
            {
                return 1;
            }
            if (invItemA.id < invItemB.id)
            {
                return -1;
            }
            return 0;
        });

        // 부스터 소모
        foreach (var inv in invItems)
        {
            var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(inv.id);
            // The overload above is passed as the callback for ConsumeItem.
            var consumeResult = Singleton<GameMgr>.Instance.savedData.ConsumeItem(inv, ConsumeBoostItem);
            // 성공했다면, 아래 내용을 실행시킨다.
            if (true == consumeResult)
            {
                Singleton<GameMgr>.Instance.missionMgr.WriteAboutUse(itemData.GetPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd));
            }
        }
    }

    #region Event

    /// <summary>
    /// Hooks OnFire to each newly created ranged weapon.
    /// </summary>
    public void OnCreatedWeapon(RngWpn rngWpn)
    {
        rngWpn.onFire += OnFire;
    }

    public void OnKeyDownSwap()
    {
		_hpc.keyCommander.Polling( VKCode.eVKSwap, VKState.eKeyStateDown);
    }

    public void OnKeyUpSwap()
    {
        _hpc.keyCommander.Polling(VKCode.eVKSwap, VKState.eKeyStateUp);
    }

    /// <summary>
    /// Touch handlers forward to the key handlers only when the pressed state changes.
    /// </summary>
    public void OnTouchDownLeft()
    {
        if (!touchesDir[0])
        {
            touchesDir[0] = true;
            OnKeyDownLeft();
        }
    }

    public void OnTouchUpLeft()
    {
        if (touchesDir[0])
        {
            touchesDir[0] = false;
            OnKeyUpLeft();
        }
    }

    public void OnTouchDownRight()
    {
        if (!touchesDir[1])
        {
            touchesDir[1] = true;
            OnKeyDownRight();
        }
    }

    public void OnTouchUpRight()
    {
        if (touchesDir[1])
        {
            touchesDir[1] = false;
            OnKeyUpRight();
        }
    }

    public void OnKeyDownLeft()
    {
		_hpc.keyCommander.Polling( VKCode.eVKMoveLeft, VKState.eKeyStateDown);
    }

    public void OnKeyUpLeft()
    {
        _hpc.keyCommander.Polling(VKCode.eVKMoveLeft, VKState.eKeyStateUp);
    }

    public void OnKeyDownRight()
    {
		_hpc.keyCommander.Polling( VKCode.eVKMoveRight, VKState.eKeyStateDown);
    }

    public void OnKeyUpRight()
    {
        _hpc.keyCommander.Polling(VKCode.eVKMoveRight, VKState.eKeyStateUp);
    }

    public void OnKeyDownShot()
    {
		_hpc.keyCommander.Polling( VKCode.eVKShot, VKState.eKeyStateDown);
    }

    public void OnKeyUpShot()
    {
        _hpc.keyCommander.Polling(VKCode.eVKShot, VKState.eKeyStateUp);
    }

    public void OnKeyDownKick()
    {
		_hpc.keyCommander.Polling( VKCode.eVKKick, VKState.eKeyStateDown);
    }

	public void OnKeyUpKick()
	{
        _hpc.keyCommander.Polling(VKCode.eVKKick, VKState.eKeyStateUp);
	}

	public void OnKeyDownJump()
	{
		_hpc.keyCommander.Polling( VKCode.eVKJump, VKState.eKeyStateDown);
	}

	public void OnKeyUpJump()
	{
		_hpc.keyCommander.Polling(VKCode.eVKJump, VKState.eKeyStateUp);
	}

	public void OnKeyDownReload()
	{
		_hpc.keyCommander.Polling( VKCode.eVKReload, VKState.eKeyStateDown);
	}

	public void OnKeyUpReload()
	{
		_hpc.keyCommander.Polling(VKCode.eVKReload, VKState.eKeyStateUp);
	}

	public void OnKeyDownGrenade()
	{
		_hpc.keyCommander.Polling(VKCode.eVKGrenade, VKState.eKeyStateDown);
	}

	public void OnKeyUpGrenade()
	{
		_hpc.keyCommander.Polling(VKCode.eVKGrenade, VKState.eKeyStateUp);
	}

    #endregion
}
