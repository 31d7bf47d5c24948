/*
 * Stage mission that completes when the stage is cleared in less time than the goal, given in
 * seconds.
 */
using UnityEngine;

public class StageMissionClearTime : StageMission
{    
    public StageMissionClearTime()
    {
    }

    protected override void SetParams(params string[] param)
    {
        //Goal 시간 (초)
        this.goalAmt = int.Parse(param[0]);
    }

    public void OnWrite(float clearTime)
    {
        // The comparison is strict: with a goal of 60, a clear time of 59.5 completes but exactly
        // 60 does not.
        if( this.goalAmt > clearTime )
        {
            IncludeStatus( MissionStatus.eComplete );
        }
    }
}
