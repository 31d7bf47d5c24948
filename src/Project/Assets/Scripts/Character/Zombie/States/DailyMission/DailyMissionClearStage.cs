/*
 * Daily mission that counts stage clears, either of any stage or of one target stage whose ID was
 * picked when the saved record was created. ReadyParams reads the targeting mode and, for a target
 * stage, the stored STAGE_ID. OnWrite counts each matching clear and flags completion once the
 * saved target is reached.
 */
using UnityEngine;

public class DailyMissionClearStage : DailyMission
{    
    GameEnums targetingType = GameEnums.None;
    int targetStageID = -1;

    public DailyMissionClearStage()
    {
    }

    public override void ReadyParams()
    {
        targetingType = GameEnumUtil.StringToEnum(missionDailyData.args[0]);

        if (targetingType == GameEnums.eTargetStage)
        {
            // STAGE_ID is written by SavedDailyMissionFactory.BindTargetProperties, so the saved
            // record must come from that method.
            int.TryParse(cachedSDM.properties[CRC32B.Checksum("STAGE_ID")], out targetStageID);
        }
    }

	public override string GetContent()
	{
		// In the any-stage mode the stage slot in the text stays empty; args[3] is the same goal
		// index the factory reads.
		string strTargetID = targetingType == GameEnums.eAnyStage ? string.Empty : UIStageItem1.StrStageID(targetStageID);

		string content = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.nameKey );

		return GHelper.TryStringFormat( content, strTargetID, missionDailyData.args[3] );
	}

    public void OnWrite(int stageID, float clearTime)
    {
        if (targetingType == GameEnums.eAnyStage)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
        else if( targetingType == GameEnums.eTargetStage && targetStageID == stageID )
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        // This check runs on every call, even when the reported clear did not match.
        if (cachedSDM.targetValue <= cachedSDM.currentValue)
        {
            //완료
            cachedSDM.status = cachedSDM.status.Inc(MissionStatus.eComplete);
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
    }
}
