/*
 * Animator state that runs the auto-playing hero's attack decisions every frame. It leaves for the
 * move state once no zombie is in gun range. Otherwise it faces the side with the near zombie and
 * picks one action in priority order: kick when an enemy is in melee range, wait during a reload,
 * swap weapons when the magazine is empty, or hold fire. Exiting, or any of the other choices,
 * releases the fire button so it is never left held.
 */
using UnityEngine;

public class HeroAIAttackState : StateMachineBehaviour
{
    public HeroAutoPlay autoPlay;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null == autoPlay || null == autoPlay.hpc)
        {
            return;
        }
        HeroBehaviour beh = autoPlay.hpc.beh;
        // Registers a fire-release callback with autoPlay on entry.
        autoPlay.AddReleaseAction(() => beh.TryFireRelease());
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null == autoPlay || null == autoPlay.hpc)
        {
            return;
        }

        HeroPropertyCache hpc = autoPlay.hpc;
        if (false == autoPlay.HasZombieInGunRange())
        {
            hpc.beh.TryFireRelease();
            animator.SetTrigger(HeroAutoPlay.TriggerMoveStateID);
            return;
        }

        autoPlay.UpdateStageStat();
        StageStat stat = autoPlay.stageStat;
        // Faces left when the left-side stat marks a near zombie, otherwise right, and uses that
        // side's stat for the checks below.
        int dir = stat.leftZombieStat.isNear ? -1 : 1;
        ZombieStat near = (0 > dir) ? stat.leftZombieStat : stat.rightZombieStat;

        if (GHelper.CheckSign(hpc.transform.forward.x) != dir)
        {
            // A press followed at once by a stop makes the hero turn without walking.
            hpc.beh.TryMovePress(dir);
            hpc.beh.TryMoveStop();
        }

        if (0 < near.meleeRangeCount)
        {
            autoPlay.SetStatus(HeroAIStatus.AIKick);
            hpc.beh.TryFireRelease();
            hpc.beh.TryKick();
            return;
        }

        if (autoPlay.IsReloading())
        {
            autoPlay.SetStatus(HeroAIStatus.AIReload);
            return;
        }

        // A swap is tried only when the current ranged weapon's magazine is empty and autoPlay
        // allows a weapon change.
        if (0 >= hpc.holster.curRngWpn.magRemainAmmo && autoPlay.IsAbleToChangeWeapon())
        {
            autoPlay.SetStatus(HeroAIStatus.AISwap);
            hpc.beh.TryFireRelease();
            hpc.beh.TrySwap();
            return;
        }

        autoPlay.SetStatus(HeroAIStatus.AIFire);
        hpc.beh.TryFirePress();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null == autoPlay || null == autoPlay.hpc)
        {
            return;
        }
        autoPlay.hpc.beh.TryFireRelease();
        autoPlay.ResetStatus();
    }
}
