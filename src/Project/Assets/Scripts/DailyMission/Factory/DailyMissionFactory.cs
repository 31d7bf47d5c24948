/*
 * Builds the daily mission subclass that matches a mission type. CreateWithReady also binds the
 * new mission to its data and saved record. Eight mission types are mapped; any other type gives
 * null, and CreateWithReady then returns null without calling Ready, so callers must check the
 * result.
 */
using UnityEngine;

public static class DailyMissionFactory
{
    public static DailyMission Create(MissionDailyData missionDailyData)
    {
        DailyMission missionInstance = null;

        // Each case only constructs the object; its parameters are read later, when Ready calls
        // ReadyParams.
        switch (missionDailyData.missionType)
        {
            case GameEnums.eMissionDailyKillZombie:
                missionInstance = new DailyMissionKillZombie();
                break;
            case GameEnums.eMissionDailyClearStage:
                missionInstance = new DailyMissionClearStage();
                break;
            case GameEnums.eMissionDailyCollectSoftCurrency:
                missionInstance = new DailyMissionCollectSoftCurrency();
                break;
            case GameEnums.eMissionDailyUseBoost:
                missionInstance = new DailyMissionUseBoost();
                break;
            case GameEnums.eMissionDailyUpgradeWeapon:
                missionInstance = new DailyMissionUpgradeWeapon();
                break;
            case GameEnums.eMissionDailyUpgradeBoost:
                missionInstance = new DailyMissionUpgradeBoost();
                break;
            case GameEnums.eMissionDailyUpgradeDropItem:
                missionInstance = new DailyMissionUpgradeDropItem();
                break;
            case GameEnums.eMissionDailyComplete:
                missionInstance = new DailyMissionComplete();
                break;
        }

        return missionInstance;
    }

    public static DailyMission CreateWithReady(MissionDailyData thatMdd, SavedDailyMission thatSdm)
    {
        DailyMission thatMission = Create(thatMdd);

        if (null == thatMission)
        {
            return thatMission;
        }

        thatMission.Ready(thatMdd, thatSdm);

        return thatMission;
    }
}
