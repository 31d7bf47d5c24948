/*
 * Keeps the record of one stage run: kill and control counters, earned experience and soft
 * currency, buff reward items, and a bit-flag result state. BeginToCollectRecord must be called
 * when a run starts. It resets the per-run values and sets the flags to the play state. During the
 * run, EarnSoftCurrency, CountKilledZombie, CountControl and AddBuffRewardItem collect data, while
 * TryRetry and TryReviveHero spend retries and hard currency. GoToResult ends the run. It sets the
 * outcome flags, computes and pays rewards, grants mission rewards, opens the next stage, logs
 * analytics and loads the main scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResultMgr : MonoBehaviour
{
    /// <summary>
    /// Receives the new running total of soft currency earned this run, not the amount just added.
    /// </summary>
    public event Action<long> onChangedCurrency = delegate (long a) { return; };

    const int maxRetryCount = 2;

    /// <summary>
    /// Kills per zombie type in the current run. Only types strictly between the eZombieBegin and
    /// eZombieEnd markers are counted.
    /// </summary>
    public Dictionary<GameEnums, int> killCounter = new Dictionary<GameEnums, int>();
    public Dictionary<GameEnums, int> controlCounter = new Dictionary<GameEnums, int>();
    /// <summary>
    /// Buff items collected this run. SettingResult turns them into a bonus percentage.
    /// </summary>
    List<ItemData> rewardBuffItems = new List<ItemData>();

    /// <summary>
    /// Missions newly completed by a successful run. UpdateAndRewardMissions fills this list and
    /// LogStageStats reads it.
    /// </summary>
    public List<CompleteMission> newCompleteMissionIDs = new List<CompleteMission>();

    int maxRevivalCount = 3;

    public ResultFlags eResultFlag { get; private set; }
    public SecurityLong earnedEXP { get; private set; }
    public SecurityLong earnedSoftCurrency { get; private set; }
    public SecurityLong clearBonusEXP { get; private set; }
    public SecurityLong clearBonusSoftCurrency { get; private set; }
    public SecurityLong buffBonusEXP { get; private set; }
    public SecurityLong buffBonusSoftCurrency { get; private set; }
    public StageProperty stagePty { get; private set; }
    public string debugInfo { get; private set; }
    public int levelUpCount { get; private set; }
    public int levelUpRewardSoftCurrency { get; private set; }
    public int stageFailureCount { get; private set; }
    public int openedStageID { get; private set; }
    public int retryCount { get; private set; }
    /// <summary>
    /// With the cap of 2, this goes 2, 1, 0 as TryRetry succeeds. GoToResult resets retryCount, so
    /// it returns to 2.
    /// </summary>
    public int remainRetryCount { get { return maxRetryCount - retryCount; } }
    public int revivalCount { get; private set; }
    public int remainRevivalCount { get { return maxRevivalCount - revivalCount; } }

    /// <summary>
    /// Creates the protected reward holders. Every other method reads or writes them, so they must
    /// exist before BeginToCollectRecord runs.
    /// </summary>
    public void Awake()
    {
        earnedEXP = new SecurityLong();
        earnedSoftCurrency = new SecurityLong();

        clearBonusEXP = new SecurityLong();
        clearBonusSoftCurrency = new SecurityLong();

        buffBonusEXP = new SecurityLong();
        buffBonusSoftCurrency = new SecurityLong();
    }

    public void BeginToCollectRecord(StageProperty thatStagePty)
    {
        // The failure count carries over between attempts of the same stage and restarts only when
        // a different stage begins.
        if (null == stagePty || stagePty.stageID != thatStagePty.stageID)
        {
            stageFailureCount = 0;
        }

        // Plain assignment, not a bitwise OR, so all flags from the previous run, including Paid,
        // are dropped here.
        eResultFlag = ResultFlags.eResultFlagPlay;
        stagePty = thatStagePty;
        earnedSoftCurrency.SetValue(0);
        debugInfo = string.Empty;
        levelUpCount = 0;
        levelUpRewardSoftCurrency = 0;
        openedStageID = 0;

        // Runs at or past the configured stage ID are marked as able to show ads.
        if (Singleton<GameMgr>.Instance.dataMgr.conf.advertisingInitialStage <= stagePty.stageID)
        {
            IncludeFlag(ResultFlags.eResultFlagHasAD);
        }

        killCounter.Clear();
        controlCounter.Clear();
        newCompleteMissionIDs.Clear();

        rewardBuffItems.Clear();
    }

    public void ResetOpenedStageID()
    {
        openedStageID = 0;
    }

    public void AddBuffRewardItem(ItemData buffRewardItem)
    {
        if (null == buffRewardItem)
        {
            return;
        }

        rewardBuffItems.Add(buffRewardItem);
    }

    public bool HasFlag(ResultFlags flag)
    {
        // True only when every bit in flag is set. For example, HasFlag(Has | Failure) fails if
        // just one of those bits is set.
        return flag == (eResultFlag & flag);
    }

    public void IncludeFlag(ResultFlags flag)
    {
        eResultFlag |= flag;
    }

    /// <summary>
    /// Computes the bonus amounts from the flags and collected buffs without paying anything. Each
    /// eBuffReward50 item adds 0.5 and each eBuffReward100 item adds 1.0, and the sum scales base
    /// plus clear bonus. For example, with one item of each, bonusPer is 1.5. With 100 earned plus
    /// 200 clear currency, buffBonusSoftCurrency is then CeilToInt(450) = 450.
    /// </summary>
    public void SettingResult()
    {
        float bonusPer = 0f;

        foreach (ItemData itemData in rewardBuffItems)
        {
            if (itemData.HasProperty(GameEnums.eBuffReward50))
            {
                bonusPer += 0.5f;
            }
            else if (itemData.HasProperty(GameEnums.eBuffReward100))
            {
                bonusPer += 1f;
            }
        }

        earnedEXP.SetValue(0);
        clearBonusEXP.SetValue(0);
        clearBonusSoftCurrency.SetValue(0);

        if (HasFlag(ResultFlags.eResultFlagSuccess))
        {
            clearBonusEXP.SetValue(stagePty.clearEXP.GetValue());
            clearBonusSoftCurrency.SetValue(stagePty.clearMoney.GetValue());
        }

        // Both bits must be set, so a failure is counted only when the run also produced a result.
        if (HasFlag(ResultFlags.eResultFlagHas | ResultFlags.eResultFlagFailure))
        {
            ++stageFailureCount;
        }

        // earnedEXP was just set to 0, so the EXP buff scales only the clear bonus.
        buffBonusEXP.SetValue(Mathf.CeilToInt((earnedEXP.GetValue() + clearBonusEXP.GetValue()) * bonusPer));
        buffBonusSoftCurrency.SetValue(Mathf.CeilToInt((earnedSoftCurrency.GetValue() + clearBonusSoftCurrency.GetValue()) * bonusPer));
    }

    /// <summary>
    /// Pays currency and EXP once per record. The Paid flag blocks a second payout until
    /// BeginToCollectRecord replaces the flags.
    /// </summary>
    public void PayResult()
    {
        if (HasFlag(ResultFlags.eResultFlagHas) && !HasFlag(ResultFlags.eResultFlagPaid))
        {
            IncludeFlag(ResultFlags.eResultFlagPaid);

            Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(earnedSoftCurrency.GetValue() + clearBonusSoftCurrency.GetValue() + buffBonusSoftCurrency.GetValue());

            long beforeHeroLV = Singleton<GameMgr>.Instance.savedData.heroLv;
            levelUpCount = Singleton<GameMgr>.Instance.savedData.SaveExp(earnedEXP.GetValue() + clearBonusEXP.GetValue() + buffBonusEXP.GetValue());
            // Level-up currency is granted only when the count SaveExp returns matches the actual
            // rise in hero level.
            if (0 < levelUpCount && levelUpCount == Singleton<GameMgr>.Instance.savedData.heroLv - beforeHeroLV)
            {
                levelUpRewardSoftCurrency = 0;

                // Sums the reward of each level gained, counting down from the new level. For
                // example, going from level 4 to 6 gives levelUpCount 2, which reads the HeroLv
                // entries for levels 6 and 5.
                for (int diffCnt = 0; diffCnt < levelUpCount; ++diffCnt)
                {
                    HeroLv hlv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv - diffCnt);
                    levelUpRewardSoftCurrency += hlv.levelUpRewardBill;
                }

                Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(levelUpRewardSoftCurrency);
            }
        }
    }

    public void SettingDebug()
    {
    }

    public void EarnSoftCurrency(int amt)
    {
        earnedSoftCurrency.SetValue(earnedSoftCurrency.GetValue() + amt);

        if (null != onChangedCurrency)
        {
            onChangedCurrency(earnedSoftCurrency.GetValue());
        }
    }

    /// <summary>
    /// Ignores values outside the zombie range, including the two marker values themselves. Each
    /// valid kill also reports one kill to achievements.
    /// </summary>
    public void CountKilledZombie(GameEnums zombieType)
    {
        if (zombieType <= GameEnums.eZombieBegin ||
            GameEnums.eZombieEnd <= zombieType)
        {
            return;
        }

        if (!killCounter.ContainsKey(zombieType))
        {
            killCounter.Add(zombieType, 0);
        }

        ++killCounter[zombieType];

        Singleton<GameMgr>.Instance.achieveKeeper.KilledZombie(zombieType, 1);
    }

    /// <summary>
    /// Same pattern as CountKilledZombie, for the control range, and it reports one use to
    /// achievements.
    /// </summary>
    public void CountControl(GameEnums controlType)
    {
        if (controlType <= GameEnums.eControlBegin ||
            GameEnums.eControlEnd <= controlType)
        {
            return;
        }

        if (!controlCounter.ContainsKey(controlType))
        {
            controlCounter.Add(controlType, 0);
        }

        ++controlCounter[controlType];

        Singleton<GameMgr>.Instance.achieveKeeper.Used(controlType, 1);
    }

    /// <summary>
    /// The order matters. SettingResult must compute the bonuses before PayResult adds them to the
    /// save, and UpdateAndRewardMissions fills newCompleteMissionIDs before LogStageStats reads it.
    /// </summary>
    public void GoToResult(bool thatHasResult, bool thatIsSuccess)
    {
        // Passing 0 leaves the flags unchanged, so a run without a result never gets the Has bit.
        IncludeFlag(thatHasResult ? ResultFlags.eResultFlagHas : 0);
        IncludeFlag(thatIsSuccess ? ResultFlags.eResultFlagSuccess : ResultFlags.eResultFlagFailure);

        SettingResult();
        PayResult();
        UpdateAndRewardMissions();
        UpdateStage();
        SettingDebug();

        // Retry and revival allowances reset only when a run is closed.
        retryCount = 0;
        revivalCount = 0;

        Singleton<GameMgr>.Instance.savedData.SavePlayedTime();

        {
            LogStageStats();
        }

        SceneLoader sLoader = SceneLoader.Loader();
        sLoader.SetSceneName("Scene_Ep3_Fix");
        sLoader.SetSceneMode(SceneLoadMode.eSceneMain);
        sLoader.SetBGM("BGM_UI_1");

        SceneLoader.AsyncLoadScene(sLoader);
    }

    /// <summary>
    /// Sends one analytics event for how the run ended. A success logs the number of completed
    /// stage missions plus one event per newly completed mission. A failure logs the hero's
    /// survival time as a whole number, and a run without a result logs a cancel.
    /// </summary>
    void LogStageStats()
    {
        if (HasFlag(ResultFlags.eResultFlagHas))
        {
            if (HasFlag(ResultFlags.eResultFlagSuccess))
            {
                int completedMissionCount = 0;
                for (int cnt = 0; cnt < stagePty.missionIDs.Count; ++cnt)
                {
                    if (Singleton<GameMgr>.Instance.savedData.IsCompletionMission(stagePty.missionIDs[cnt]))
                    {
                        ++completedMissionCount;
                    }
                }
                Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "StageCloseToSucceed", stagePty.stageID.ToString(), completedMissionCount);

                for (int cnt = 0; cnt < newCompleteMissionIDs.Count; ++cnt)
                {
                    Singleton<GameMgr>.Instance.gaMgr.LogEvent("MissionStats", "MissionCompletion", newCompleteMissionIDs[cnt].missionID.ToString(), 0);
                }

            }
            else if (HasFlag(ResultFlags.eResultFlagFailure))
            {
                long survivalTime = System.Convert.ToInt64(Singleton<GameMgr>.Instance.heroPropertyCache.beh.survivalTime);

                Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "StageCloseToFail", stagePty.stageID.ToString(), survivalTime);
            }
        }
        else
        {
            Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "StageCloseToCancel", stagePty.stageID.ToString(), 0);
        }
    }

    /// <summary>
    /// After a run that was played, records a win or loss for the current stage. On a win, it also
    /// looks for the next stage not yet in the saved access list and adds it.
    /// </summary>
    void UpdateStage()
    {
        if (!HasFlag(ResultFlags.eResultFlagPlay))
        {
            return;
        }

        int thatStageID = Singleton<GameMgr>.Instance.savedData.currentStageID;

        if (HasFlag(ResultFlags.eResultFlagFailure))
        {
            Singleton<GameMgr>.Instance.savedData.UpdateStageACL(thatStageID, 0, 1);
            return;
        }
        else if (HasFlag(ResultFlags.eResultFlagSuccess))
        {
            Singleton<GameMgr>.Instance.savedData.UpdateStageACL(thatStageID, 1, 0);
        }

        StageProperty currStg = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(thatStageID);
        int epIndex = currStg.epIndex;
        // The search starts one index past the current stage in the same episode.
        int stageIndex = currStg.stageIndex + 1;

        while (true)
        {
            int stageCount = Singleton<GameMgr>.Instance.dataMgr.GetStageCountByEpIndex(epIndex);
            if (0 >= stageCount)
            {
                // 다음 스테이지가 없으면 종료
                break;
            }

            // An index equal to stageCount is still tried. For example, with 10 stages and a
            // current index of 9, index 10 is looked up, a null result moves to 11, and that moves
            // to index 0 of the next episode.
            if (stageCount < stageIndex)
            {
                ++epIndex;
                stageIndex = 0;
                continue;
            }

            StageProperty nextStg = Singleton<GameMgr>.Instance.dataMgr.GetStageByIndex(epIndex, stageIndex);
            // Missing slots are skipped rather than ending the search.
            if (null == nextStg)
            {
                ++stageIndex;
                continue;
            }

            // 이미 등장한 스테이지인 경우 종료
            if (null != Singleton<GameMgr>.Instance.savedData.GetStageACL(nextStg.stageID))
            {
                break;
            }

            // 다음 스테이지가 등장하지 않은 스테이지인 경우 등장
            openedStageID = nextStg.stageID;
            Singleton<GameMgr>.Instance.savedData.AddStageACL(openedStageID);

            // 펜타와 프리스트는 현재 스테이지 설정을 할 수 없다.
            if (openedStageID < 3000)
            {
                Singleton<GameMgr>.Instance.savedData.SetCurrentStageID(openedStageID);
            }
            break;
        }
    }

    /// <summary>
    /// Only after a success, takes the missions the mission manager reports as completed and grants
    /// each valid reward item. Rewards with a non-positive item ID or quantity, or an unknown item,
    /// are skipped.
    /// </summary>
    void UpdateAndRewardMissions()
    {
        if (!HasFlag(ResultFlags.eResultFlagSuccess))
        {
            return;
        }

        newCompleteMissionIDs.Clear();
        newCompleteMissionIDs = Singleton<GameMgr>.Instance.missionMgr.GetCompletedMissionStage();

        foreach (CompleteMission key in newCompleteMissionIDs)
        {
            MissionData missionProfile = Singleton<GameMgr>.Instance.dataMgr.GetMissionData(key.missionID);
            if (null == missionProfile)
            {
                continue;
            }

            int softReward = 0;
            int hardReward = 0;
            for (int rCnt = 0; rCnt < missionProfile.rewards.Count; ++rCnt)
            {
                ItemIDQty data = missionProfile.rewards[rCnt];
                if (0 >= data.itemID || 0 >= data.qty.GetValue())
                {
                    continue;
                }

                ItemData item = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(data.itemID);
                if (null == item)
                {
                    continue;
                }

                if (item.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd))
                {
                    // A boost reward is added only when its quantity is 5 or less. Larger
                    // quantities grant nothing.
                    if (5 >= data.qty.GetValue())
                    {
                        Singleton<GameMgr>.Instance.savedData.AddItem(item.id, 1, data.qty.GetValue(), 0);
                    }
                }
                else if (item.GetPropertyByRange(GameEnums.eCurrencyBegin, GameEnums.eCurrencyEnd) == GameEnums.eSoftCurrency)
                {
                    // Soft currency is summed per mission before the check. For example, two
                    // rewards of 30000 give a first total of 30000, which is paid, then 60000, so
                    // the second is not paid.
                    softReward += data.qty.GetValue();
                    if (50000 >= softReward)
                    {
                        Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(data.qty.GetValue());
                    }
                }
                else if (item.GetPropertyByRange(GameEnums.eCurrencyBegin, GameEnums.eCurrencyEnd) == GameEnums.eHardCurrency)
                {
                    // The same running-total check applies, with a limit of 5 hard currency per
                    // mission.
                    hardReward += data.qty.GetValue();
                    if (5 >= hardReward)
                    {
                        Singleton<GameMgr>.Instance.savedData.AddHardCurrency(data.qty.GetValue());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the stage at its retry stamina cost. It fails when both retries are used or
    /// TryPlayStage refuses. A successful retry gives the new attempt its full revival allowance
    /// and counts a pass toward ads.
    /// </summary>
    public bool TryRetry(StageProperty spty)
    {
        if (maxRetryCount <= retryCount)
        {
            return false;
        }

        if (Singleton<GameMgr>.Instance.TryPlayStage(spty.sceneName, spty.staminaRetry, true))
        {
            ++retryCount;

            revivalCount = 0;

            Singleton<GameMgr>.Instance.adMgr.IncreasePassCount();

            Singleton<GameMgr>.Instance.gaMgr.LogEvent("StageStats", "StageRetry", spty.stageID.ToString(), 0);

            return true;
        }

        return false;
    }

    public int GetRevivalPrice()
    {
        HeroPropertyCache hpropCache = Singleton<GameMgr>.Instance.heroPropertyCache;
        // The price grows linearly with revivals already used. For example, with a base of 10, an
        // increase of 0.5 and revivalCount 2, the price is 10 + CeilToInt(10 * 1.0) = 20.
        return hpropCache.prop.revivalHardCurrency + Mathf.CeilToInt(hpropCache.prop.revivalHardCurrency * (revivalCount * hpropCache.prop.revivalExpenseIncrease));
    }

    /// <summary>
    /// The price is read through the GameMgr's resultMgr reference. The revival counter and the
    /// revive happen only if the save could deduct that much hard currency.
    /// </summary>
    public bool TryReviveHero()
    {
        int HC = Singleton<GameMgr>.Instance.resultMgr.GetRevivalPrice();

        if (Singleton<GameMgr>.Instance.savedData.SubHardCurrency(HC))
        {
            ++revivalCount;
            Singleton<GameMgr>.Instance.heroPropertyCache.beh.Revive();
            return true;
        }
        return false;
    }
}
