/*
 * Daily mission that counts uses of boost items; its text shows the args[0] name and the saved
 * target count.
 */
using UnityEngine;

public class DailyMissionUseBoost : DailyMission
{   
    public DailyMissionUseBoost()
    {
    }

    public override string GetContent()
    {
        string content = Singleton<GameMgr>.Instance.dataMgr.GetLang(missionDailyData.nameKey);
        string strTargetName = Singleton<GameMgr>.Instance.dataMgr.GetLang(missionDailyData.args[0]);

        return GHelper.TryStringFormat( content, strTargetName, cachedSDM.targetValue );
    }

    public void OnWrite(GameEnums useType)
    {
        // Any type strictly inside the boost range counts; args[0] affects only the text, not
        // which boost matches.
        if (useType > GameEnums.eBoostBegin && useType < GameEnums.eBoostEnd)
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
