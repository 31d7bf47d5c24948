/*
 * Animator state that walks the auto-playing hero in the +1 direction until a zombie enters gun
 * range. At that point it stops and triggers the attack state; leaving the state also stops
 * movement and resets the AI status.
 */
using UnityEngine;

public class HeroAIMoveState : StateMachineBehaviour
{
    public HeroAutoPlay autoPlay;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null == autoPlay)
        {
            return;
        }
        autoPlay.SetStatus(HeroAIStatus.AIMove);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null == autoPlay || null == autoPlay.hpc)
        {
            return;
        }

        if (autoPlay.HasZombieInGunRange())
        {
            autoPlay.hpc.beh.TryMoveStop();
            animator.SetTrigger(HeroAutoPlay.TriggerAttackStateID);
            return;
        }

        // The move is pressed again every frame while no target is in range.
        autoPlay.hpc.beh.TryMovePress(1);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null == autoPlay || null == autoPlay.hpc)
        {
            return;
        }
        autoPlay.hpc.beh.TryMoveStop();
        autoPlay.ResetStatus();
    }
}
