/*
 * Daily mission that adds up positive soft currency gains toward a target that was scaled by hero
 * level when the record was created.
 */
using UnityEngine;

public class DailyMissionCollectSoftCurrency : DailyMission
{   
    public DailyMissionCollectSoftCurrency()
    {
    }

    public override void ReadyParams()
    {
    }

	public override string GetContent()
	{
		string content = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.nameKey );
        return GHelper.TryStringFormat(content, cachedSDM.targetValue);
	}

    //변경되는 보유량에 따라서 체크
    public void OnWrite(long softCurrency, long changedValue)
    {
        // Spending and zero changes are ignored; only gains add to progress.
        if (0 < changedValue)
        {
            cachedSDM.currentValue = cachedSDM.currentValue + changedValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        if (cachedSDM.targetValue <= cachedSDM.currentValue)
        {
            //완료
            cachedSDM.currentValue = cachedSDM.targetValue;
            cachedSDM.status = cachedSDM.status.Inc(MissionStatus.eComplete);
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
    }
}
