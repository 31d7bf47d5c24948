/*
 * Stage mission that counts kicks on one zombie type, or on any type when the target is
 * eZombieAny, until the goal count is reached.
 */
using UnityEngine;

public class StageMissionKickZombie : StageMission
{
    GameEnums what = GameEnums.None;

    public StageMissionKickZombie()
    {
    }

    protected override void SetParams(params string[] param)
    {
        this.what = GameEnumUtil.StringToEnum(param[0]);
        this.goalAmt = int.Parse(param[1]);
    }

	public void OnWrite(GameEnums zombieType)
    {
        // A wildcard target accepts every zombieType; otherwise only an exact match counts.
        if (GameEnums.eZombieAny != what && what != zombieType)
        {
            return;
        }

        ++this.currentAmt;
        
        if (this.goalAmt <= this.currentAmt)
        {
            IncludeStatus( MissionStatus.eComplete );
        }
    }
}
