/*
 * Stage mission that counts kills matching both a zombie type and a kill cause, each with its own
 * wildcard, until the goal from args[1] is reached.
 */
using UnityEngine;

public class StageMissionKillZombie : StageMission
{
    GameEnums _argZombieType = GameEnums.None;
    GameEnums _argCause = GameEnums.None;

    public StageMissionKillZombie()
    {
    }

    protected override void SetParams(params string[] param)
    {
        _argZombieType = GameEnumUtil.StringToEnum(param[0]);
        this.goalAmt = int.Parse(param[1]);
        _argCause = GameEnumUtil.StringToEnum(param[2]);
    }

	public void OnWrite(GameEnums zombieType, GameEnums damageOwner1, GameEnums damageOwner2)
    {
        // Only types after eZombieBegin, up to and including eZombieEnd, count as zombies.
        if (zombieType <= GameEnums.eZombieBegin || GameEnums.eZombieEnd < zombieType)
        {
            return;
        }

        if (GameEnums.eZombieAny != _argZombieType && _argZombieType != zombieType)
        {
            return;
        }

        // For bullet damage the cause is read from the second owner, otherwise from the first;
        // eKillByAny skips this check.
        if (GameEnums.eKillByAny != _argCause)
        {
            if (GameEnums.eDamageOwnerBullet == damageOwner1)
            {
                if( _argCause != damageOwner2 ) return;
            }
            else if (_argCause != damageOwner1)
            {
                return;
            }
        }

        ++this.currentAmt;

        if (this.goalAmt <= this.currentAmt)
        {
            IncludeStatus( MissionStatus.eComplete );
        }
    }
}
