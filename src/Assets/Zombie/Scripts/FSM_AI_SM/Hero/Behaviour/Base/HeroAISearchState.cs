/*
 * An Animator state behaviour for the hero's search state. All five callbacks have empty bodies,
 * so entering, updating, leaving, moving or IK in this state runs no code here. The hpc field is
 * not read in this class.
 */
using UnityEngine;

public class HeroAISearchState : StateMachineBehaviour
{
    public HeroPropertyCache hpc;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
