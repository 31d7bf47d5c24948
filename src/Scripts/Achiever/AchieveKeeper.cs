/*
 * Routes game events to achievement trackers. Init builds one tracker per row of the achiever
 * table whose type is known, binding each to its saved progress and creating zero progress when
 * none is saved; Ready, run after Init, re-reports trackers marked completed but not finished.
 * Each event method passes its data to every tracker of the matching type.
 */
using System;
using System.Collections.Generic;

public class AchieveKeeper
{
    List<Achiever> _achievers = new List<Achiever>();

    public void Init()
    {
        _achievers.Clear();

        IList<AchieverItem> achieverTable = Singleton<GameMgr>.Instance.dataMgr.achieverTable;
        for (int i = 0; i < achieverTable.Count; ++i)
        {
            AchieverItem achieverItem = achieverTable[i];
            Achiever achiever = CreateAchiever(achieverItem.achieverType);
            if (null == achiever)
            {
                continue;
            }

            // Missing progress is created at 0, so every built tracker has saved data.
            AchieverData achieverData = Singleton<GameMgr>.Instance.savedData.GetAchieverData(achieverItem.achieverID);
            if (null == achieverData)
            {
                achieverData = Singleton<GameMgr>.Instance.savedData.SetAchieverData(achieverItem.achieverID, 0L);
            }

            // Type, data and args are set before the tracker is added.
            achiever.SetAchieverType(achieverItem.achieverType);
            achiever.SetAchieverData(achieverData);
            achiever.SetAchieverArgs(achieverItem.args);
            _achievers.Add(achiever);
        }
    }

    public void Ready()
    {
        SyncCompletionAchievers();
    }

    public void SyncCompletionAchievers()
    {
        for (int i = 0; i < _achievers.Count; ++i)
        {
            AchieverData achieverData = _achievers[i].cachedData;
            // Only completed entries without the finished state are reported again.
            if (achieverData.HasState(AchieverStatus.eCompleted) && !achieverData.HasState(AchieverStatus.eFinished))
            {
                _achievers[i].TryReport();
            }
        }
    }

    public void KilledZombie(GameEnums zombieType, int amt)
    {
        ForEachAchiever<AchieverKilledZombie>(achiever => achiever.Achieve(zombieType, amt));
    }

    public void Used(GameEnums controlType, int amt)
    {
    }

    /// <summary>
    /// Each bought weapon goes to both collector types.
    /// </summary>
    public void BoughtWeapon(int itemID)
    {
        ForEachAchiever<AchieverGunCollector>(achiever => achiever.Achieve(itemID));
        ForEachAchiever<AchieverGunCateCollector>(achiever => achiever.Achieve(itemID));
    }

    /// <summary>
    /// Each item in a promotion pack counts as one bought weapon; IDs that are not packs are
    /// ignored.
    /// </summary>
    public void BoughtProductItem(int itemID, int qty)
    {
        PromotionPack pack = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<PromotionPack>(itemID);
        if (null == pack)
        {
            return;
        }

        for (int i = 0; i < pack.packages.Count; ++i)
        {
            BoughtWeapon(pack.packages[i].itemID);
        }
    }

    public void ClearedEpisode(int epID, int stageID)
    {
        ForEachAchiever<AchieverClearedEpisode>(achiever => achiever.Achieve(epID, stageID));
    }

    public void AcquiredStar(int count)
    {
        ForEachAchiever<AchieverAcquiredStar>(achiever => achiever.Achieve(count));
    }

    public void LevelUp(long lv)
    {
    }

    /// <summary>
    /// Picks trackers with an "as" cast, so subclasses of T match too.
    /// </summary>
    void ForEachAchiever<T>(Action<T> action) where T : Achiever
    {
        for (int i = 0; i < _achievers.Count; ++i)
        {
            T achiever = _achievers[i] as T;
            if (null != achiever)
            {
                action(achiever);
            }
        }
    }

    /// <summary>
    /// Unknown types return null, and Init skips their rows.
    /// </summary>
    static Achiever CreateAchiever(GameEnums achieverType)
    {
        switch (achieverType)
        {
            case GameEnums.eAchieverKilledZombie:
                return new AchieverKilledZombie();
            case GameEnums.eAchieverClearedEpisode:
                return new AchieverClearedEpisode();
            case GameEnums.eAchieverAcquiredStar:
                return new AchieverAcquiredStar();
            case GameEnums.eAchieverGunCollector:
                return new AchieverGunCollector();
            case GameEnums.eAchieverGunCateCollector:
                return new AchieverGunCateCollector();
        }
        return null;
    }
}
