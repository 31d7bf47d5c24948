/*
 * Daily mission that completes once a target number of other, distinct daily missions have
 * reported completion.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyMissionComplete : DailyMission
{
    HashSet<int> completedMission = new HashSet<int>();

    public DailyMissionComplete()
    {
    }

    public void OnWrite(int missionID)
    {
        // This mission's own completion is not counted.
        if( missionDailyData.missionID == missionID ) return;
        if (completedMission.Contains(missionID)) return;

        completedMission.Add(missionID);

        // currentValue is overwritten with the size of the set, so progress reflects only the IDs
        // this instance has seen.
        cachedSDM.currentValue = completedMission.Count;
        
        if (cachedSDM.targetValue <= cachedSDM.currentValue)
        {
            //완료
            cachedSDM.status = cachedSDM.status.Inc(MissionStatus.eComplete);
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
    }
}
