/*
 * Stage mission that counts uses of one control type until the goal count from args[1] is reached.
 */
using UnityEngine;

public class StageMissionControl : StageMission
{
    GameEnums what = GameEnums.None;

    public StageMissionControl()
    {
    }

    protected override void SetParams(params string[] param)
    {
        what = GameEnumUtil.StringToEnum(param[0]);
        this.goalAmt = int.Parse(param[1]);
    }

	public void OnWrite(GameEnums control)
	{
        // Only an exact match counts; this mission has no any-type wildcard.
        if (what != control)
        {
            return;
        }

		++this.currentAmt;

        if( this.goalAmt <= this.currentAmt )
        {
            IncludeStatus( MissionStatus.eComplete );
        }
    }
}
