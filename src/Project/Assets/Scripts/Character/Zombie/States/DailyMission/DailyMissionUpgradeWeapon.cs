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
        //권총
        if (upgradeType > GameEnums.ePistolDamage && upgradeType < GameEnums.ePistolMultiLaser)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        //석궁
        else if (upgradeType > GameEnums.eCrossbowDamage && upgradeType < GameEnums.eCrossbowMultiLaser)
        {
            ++cachedSDM.currentValue;
            Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        }

        //저격
        else if (upgradeType > GameEnums.eSniperRifleDamage && upgradeType < GameEnums.eSniperRifleMultiLaser)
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
