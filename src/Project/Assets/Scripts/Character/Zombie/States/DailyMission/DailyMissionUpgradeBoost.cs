/*
 * Daily mission that counts boost item upgrades toward the saved target.
 */
using UnityEngine;

public class DailyMissionUpgradeBoost : DailyMission
{    
    public DailyMissionUpgradeBoost()
	{
	}

	public override string GetContent()
	{
		string content = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.nameKey );
        return GHelper.TryStringFormat( content, cachedSDM.targetValue );
    }

    public void OnWrite(GameEnums upgradeType)
    {
        // Both bounds are exclusive: only types strictly between eBoostBegin and eBoostEnd count,
        // never the two markers themselves.
        if (upgradeType > GameEnums.eBoostBegin && upgradeType < GameEnums.eBoostEnd)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        if (cachedSDM.targetValue <= cachedSDM.currentValue)
        {
            //완료
            cachedSDM.status = cachedSDM.status.Inc(MissionStatus.eComplete);
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
    }
}
