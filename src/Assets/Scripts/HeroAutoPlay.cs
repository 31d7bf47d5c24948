/*
 * Drives the hero through an Animator state machine rather than player input. StartAutoPlay
 * collects the stage manager and the hero property cache, loads breakAnimCntr, and gives the move
 * and attack state behaviours a reference back to this component. The query methods read the
 * current ranged weapon and the stage's grounded active zombies. UpdateStageStat fills stageStat
 * with per-side range counts and marks the side of the nearest zombie. StartAutoPlay must run
 * before any query, because the queries use hpc and stageMgr. StopAutoPlay runs the queued release
 * callbacks once and then destroys the Animator.
 */
using DG.Tweening;
using UnityEngine;
using System;

public class HeroAutoPlay : MonoBehaviour
{
    /// <summary>
    /// Added by StartAutoPlay when not assigned, and destroyed and nulled by StopAutoPlay.
    /// </summary>
    public Animator machine;
    public RuntimeAnimatorController breakAnimCntr;
    public RuntimeAnimatorController defenceAnimCntr;
    public RuntimeAnimatorController survivalAnimCntr;

    public HeroPropertyCache hpc { get; private set; }
    public StageMgr stageMgr { get; private set; }

    public static readonly int TriggerMoveStateID = Animator.StringToHash("TriggerMoveState");
    public static readonly int TriggerAttackStateID = Animator.StringToHash("TriggerAttackState");

    /// <summary>
    /// Callbacks queued by AddReleaseAction; OnReleaseAction invokes them together once and then
    /// drops them.
    /// </summary>
    public Action onReleaseStateAction;
    public StageStat stageStat = new StageStat();
    /// <summary>
    /// Holds a single value: SetStatus replaces it and HasStatus tests equality, not bit flags.
    /// </summary>
    private HeroAIStatus status;

    public void StartAutoPlay()
    {
        stageMgr = Singleton<GameMgr>.Instance.stageMgr;

        hpc = GetComponentInParent<HeroPropertyCache>();

        // A host without an Animator gets one here, so the controller assignment below always has
        // a target.
        if (null == machine)
        {
            machine = gameObject.AddComponent<Animator>();
        }

        switch(stageMgr.pty.clearType)
        {
            case GameEnums.eClearBreak:
            case GameEnums.eClearEscape:
            case GameEnums.eClearRescue:
            case GameEnums.eClearHunt:
            case GameEnums.eClearSearch:
			case GameEnums.eClearChase:
			case GameEnums.eClearBonus:
                break;
            case GameEnums.eClearDefence:
                break;
            case GameEnums.eClearSurvive:
                break;
        }

        machine.enabled = true;
        // breakAnimCntr is loaded whatever clearType holds.
        machine.runtimeAnimatorController = breakAnimCntr;

        // Both behaviours must be present in the controller just loaded; each receives a reference
        // to this component.
        var ai_move_state = machine.GetBehaviour<HeroAIMoveState>();
        var ai_attack_state = machine.GetBehaviour<HeroAIAttackState>();
        ai_move_state.autoPlay = this;
        ai_attack_state.autoPlay = this;
    }

	/// <summary>
	/// Counts the current ranged weapon as reloading while its base and added reload times sum
	/// above zero: 0.3 + 0 gives true, 0 + 0 gives false. Returns false before hpc is set.
	/// </summary>
	public bool IsReloading()
	{
		if( null != hpc &&
		    0.0f < hpc.holster.curRngWpn.reloadAddTime + hpc.holster.curRngWpn.reloadTime)
			return true;

		return false;
	}

	/// <summary>
	/// Allows a switch only to a next weapon that exists, has at least one round in its magazine
	/// and is not reloading. Returns false before hpc is set.
	/// </summary>
	public bool IsAbleToChangeWeapon()
	{
		if( null != hpc )
		{
			var rngWpn = hpc.holster.GetNextWeapon();

			if( null == rngWpn )
				return false;

			if( 0 >= rngWpn.magRemainAmmo )
				return false;
			
			if( 0.0f < rngWpn.reloadAddTime + rngWpn.reloadTime)
				return false;
				
			return true;
		}

		return false;
	}

    public void StopAutoPlay()
    {
        // Release callbacks run while the Animator still exists, before it is destroyed.
        OnReleaseAction();

        if (null != machine)
        {
            Destroy(machine);
            machine = null;
        }
    }

    /// <summary>
    /// The delegate is seeded with a no-op before the callback is appended.
    /// </summary>
    public void AddReleaseAction(Action callback)
    {
        if (null == onReleaseStateAction)
        {
            onReleaseStateAction = () => { };
        }
        onReleaseStateAction += callback;
    }

    public void OnReleaseAction()
    {
        if (null != onReleaseStateAction)
        {
            // Clearing after the call makes each queued callback fire once; callbacks added later
            // start a new list.
            onReleaseStateAction();
            onReleaseStateAction = null;
        }
    }

    public void ResetStatus()
    {
        status = HeroAIStatus.AINone;
    }
    public void SetStatus(HeroAIStatus thatStatus)
    {
        status = thatStatus;
    }
    public bool HasStatus(HeroAIStatus thatStatus)
    {
        return status == thatStatus;
    }

    /// <summary>
    /// True when any grounded zombie lies within the weapon's AI range, measured along x only and
    /// on either side. Airborne zombies are ignored, and an empty list gives false.
    /// </summary>
    public bool HasZombieInGunRange()
    {
        var range = hpc.holster.curRngWpn.weaponData.rangeAI;
        for (int i = 0; i < stageMgr.activeZombies.Count; i++)
        {
            var zpc = stageMgr.activeZombies[i];
            if (!zpc.motor.isGrounded)
            {
                continue;
            }
            var dist = zpc.transform.position.x - hpc.transform.position.x;
            dist = Mathf.Abs(dist);
            if (range >= dist)
            {
                return true;
            }
        }
       
        return false;
    }

    public bool UpdateStageStat()
    {
        var range = hpc.holster.curRngWpn.weaponData.rangeAI;
        var knife_range = 1.2f;
        // Both side stats are cleared on each call, so the counts reflect only this pass.
        stageStat.leftZombieStat.Reset();
        stageStat.rightZombieStat.Reset();
        // Starts far above normal distances, so the first grounded zombie becomes the nearest.
        var dist_cache = 1000.0f;

        for (int i = 0; i < stageMgr.activeZombies.Count; i++)
        {
            var zpc = stageMgr.activeZombies[i];
            if (!zpc.motor.isGrounded)
            {
                continue;
            }
            var dist = zpc.transform.position.x - hpc.transform.position.x;
            
            // dstat is the side the zombie is on and ostat is the other side; a zombie at exactly
            // the hero's x (dist 0) counts as right.
            var dstat = stageStat.rightZombieStat;
            var ostat = stageStat.leftZombieStat;
            if (0.0f > dist)
            {
                dstat = stageStat.leftZombieStat;
                ostat = stageStat.rightZombieStat;
                dist = Mathf.Abs(dist);
            }

            // Only a zombie closer than every earlier one changes the flags, so after the loop
            // isNear is set only on the side of the overall nearest zombie. Example: +3 then -2
            // leaves left near at 2, with right cleared to 0.
            if( dist < dist_cache )
            {
                dist_cache = dist;

                dstat.isNear = true;
                if (0f >= dstat.nearestDist || dist < dstat.nearestDist)
                {
                    dstat.nearestDist = dist;
                }

                ostat.isNear = false;
                ostat.nearestDist = 0;
            }

            // Throw range is a fixed 10 units, whatever the weapon.
            if (10.0f >= dist)
            {
                ++dstat.throwRangeCount;
            }
    
            // The fire band is (1.2, rangeAI] and the melee band is (0, 1.2], so they never
            // overlap; a zombie at distance 0 falls in neither.
            if (knife_range < dist && dist <= range)
            {
                ++dstat.fireRangeCount;
            }

            if (0.0f < dist && dist <= knife_range)
            {
                ++dstat.meleeRangeCount;
            }
        }

        // Every path returns false; the results are held in stageStat.
        return false;
    }
}
