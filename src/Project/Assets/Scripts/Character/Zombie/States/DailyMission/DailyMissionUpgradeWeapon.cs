/*
 * Daily mission that counts weapon upgrades of every kind toward the saved target. OnWrite accepts
 * a type in any of three exclusive ranges (guns, melee and throwing weapons), and each match adds
 * one. Any other type only triggers the completion check.
 */
using UnityEngine;

public class DailyMissionUpgradeWeapon : DailyMission
{    
    public DailyMissionUpgradeWeapon()
    {
    }

	public override string GetContent()
	{
		string content = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.nameKey );
        return GHelper.TryStringFormat( content, cachedSDM.targetValue );
	}

    public void OnWrite(GameEnums upgradeType)
    {
        //총
        if (upgradeType > GameEnums.eGunBegin && upgradeType < GameEnums.eGunEnd)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        //근접 무기
        else if (upgradeType > GameEnums.eMeleeBegin && upgradeType < GameEnums.eMeleeEnd)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        //투척 무기
        else if (upgradeType > GameEnums.eThrowBegin && upgradeType < GameEnums.eThrowEnd)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        // This runs on every call, so an upgrade outside the three ranges still re-checks
        // completion.
        if (cachedSDM.targetValue <= cachedSDM.currentValue)
        {
            //완료
            cachedSDM.status = cachedSDM.status.Inc(MissionStatus.eComplete);
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }
    }
}
