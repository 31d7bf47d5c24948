/*
 * Daily mission that counts kills of one zombie type, or of any type when the target is
 * eZombieAny. args[0] is used both as the enum name for matching and as the language key for the
 * displayed name. The kill goal comes from the saved record.
 */
using UnityEngine;

public class DailyMissionKillZombie : DailyMission
{
    GameEnums targetZombie = GameEnums.None;

    public DailyMissionKillZombie()
    {
    }
    
    public override void ReadyParams()
    {
        targetZombie = GetTargetGameEnum(missionDailyData.args, 0);
    }


	public override string GetContent()
	{
		string content = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.nameKey );
		string strTargetZombieName = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.args[ 0 ] );

        return GHelper.TryStringFormat( content, strTargetZombieName, cachedSDM.targetValue );
	}

    public void OnWrite(GameEnums zombieType)
    {
        // eZombieAny counts every reported kill, whatever zombieType is.
        if (targetZombie == GameEnums.eZombieAny)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
        else if (targetZombie == zombieType)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        // The completion check runs on every reported kill, whether or not it matched.
        if (cachedSDM.targetValue <= cachedSDM.currentValue)
        {
            //완료
            cachedSDM.status = cachedSDM.status.Inc(MissionStatus.eComplete);
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
    }
}
