/*
 * Shows the end-of-stage result screen when enabled, provided a result manager exists. It marks
 * the result as viewed, registers navigation and fills the reward numbers and mission rows
 * (reusing UIReadyPanel1.SettingMissionFields). It builds one DOTween sequence that reveals the
 * numbers one by one and then animates the newly earned mission stars. It also picks a random tip,
 * reports score and achievements and syncs to the cloud. Follow-up popups (rating, level-up
 * reward, weapon buy or upgrade) are queued in popupTasks; each one adds OpenTasks to its popup's
 * onFinish, so they open one after another until the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Groups the result labels: three rows (earned, clear bonus, buff bonus), each in EXP and soft
/// currency, plus the two totals.
/// </summary>
[System.Serializable]
public class UIStageClearElements
{
    public UILabel labelResultTitle;
    public UILabel labelEarnedEXP;
    public UILabel labelEarnedBill;
    public UILabel labelClearBonusEXP;
    public UILabel labelClearBonusBill;
    public UILabel labelBuffBonusEXP;
    public UILabel labelBuffBonusBill;
    public UILabel labelResultEXP;
    public UILabel labelResultBill;
}
[System.Serializable]
public class UITipElements
{
    public UILabel labelTip;
}

public class UIResultPanel1 : MonoBehaviour
{
    public UIStageClearElements stageClearElements;
    public UIMissionField[] missionFields;
    public UITipElements tipElements;
    public UILabel labelDebug;

    //schedule
    public List<System.Action> popupTasks = new List<System.Action>();

    void OnEnable()
    {   
        // With no result manager, the screen is left as it was and nothing is reported or queued.
        if(null == Singleton<GameMgr>.Instance.resultMgr){ return; }

        // Cleared so tasks left from an earlier showing are not replayed.
        popupTasks.Clear();

        //mail 에도 있지만 결산창에서 봐도 적용됨
        Singleton<GameMgr>.Instance.resultMgr.IncludeFlag(ResultFlags.eResultFlagViewed);

        var main4 = base.GetComponentInParent<UIRootMain4>();
        main4.uiTopMenu.UpdateDailyAlarm(true);
        main4.uiBottomMenu.MenuDown();
        System.Action actForceExit = ()=>{
            main4.goBtnEmpty.SendMessage("OnClick");
        };
        // The same action serves both navigation callbacks: it sends OnClick to the empty button.
        main4.navi.Push(gameObject.GetInstanceID(), actForceExit, actForceExit);
        

        SettingClearInfo();
        UIReadyPanel1.SettingMissionFields(missionFields, Singleton<GameMgr>.Instance.resultMgr.stagePty);
        // Number reveals are appended first and star reveals after them, so the stars animate only
        // once all the numbers have shown.
        var totalSequence = DOTween.Sequence();
        totalSequence = BeginDesignClearInfo(totalSequence);
        totalSequence = BeginDesignMissionStar(totalSequence);
        SettingTipInfo();
        SettingDebugInfo();

        AchievementAndLeaderBoard();

        // The queue must be filled before OpenTasks starts the chain, or no popup would open.
        PushTasks();
        OpenTasks();

        Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();
    }
    
    public void SettingClearInfo()
    {
        if(Singleton<GameMgr>.Instance.resultMgr.HasFlag(ResultFlags.eResultFlagSuccess)){
            stageClearElements.labelResultTitle.text = Singleton<GameMgr>.Instance.dataMgr.GetLang("Stage_Clear_Success");
        }
        else{
            stageClearElements.labelResultTitle.text = Singleton<GameMgr>.Instance.dataMgr.GetLang("Stage_Clear_Failure");
        }

        stageClearElements.labelEarnedEXP.text          = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.earnedEXP.GetValue());
        stageClearElements.labelEarnedBill.text         = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.earnedSoftCurrency.GetValue());
        stageClearElements.labelClearBonusEXP.text      = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.clearBonusEXP.GetValue());
        stageClearElements.labelClearBonusBill.text     = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.clearBonusSoftCurrency.GetValue());
        stageClearElements.labelBuffBonusEXP.text       = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.buffBonusEXP.GetValue());
        stageClearElements.labelBuffBonusBill.text      = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.buffBonusSoftCurrency.GetValue());

        // Each total is the sum of its three rows, e.g. 120 earned + 50 clear bonus + 30 buff
        // bonus = 200 EXP.
        var resultEXP = Singleton<GameMgr>.Instance.resultMgr.earnedEXP.GetValue();
        resultEXP += Singleton<GameMgr>.Instance.resultMgr.clearBonusEXP.GetValue();
        resultEXP += Singleton<GameMgr>.Instance.resultMgr.buffBonusEXP.GetValue();
        stageClearElements.labelResultEXP.text          = GHelper.TryStringFormat("{0}", resultEXP);
        
        var resultBill = Singleton<GameMgr>.Instance.resultMgr.earnedSoftCurrency.GetValue();
        resultBill += Singleton<GameMgr>.Instance.resultMgr.clearBonusSoftCurrency.GetValue();
        resultBill += Singleton<GameMgr>.Instance.resultMgr.buffBonusSoftCurrency.GetValue();
        stageClearElements.labelResultBill.text = GHelper.TryStringFormat("{0}", resultBill);
    }

    public Sequence BeginDesignClearInfo(Sequence totalSequence)
    {
        float viewTime = 0.3f;
        // Each label fades 0→1 while its scale drops 3→1 with a bounce. Plain labels take 0.3s.
        // Shaking labels take 0.24s plus a 0.3s shake from 0.09s, so they last 0.39s. All eight
        // together take 6×0.3 + 2×0.39 = 2.58s.
        System.Func<UILabel, bool, Sequence> designInfoNum = (label, isShaking)=>{
            var speed = viewTime;
            if(isShaking){ speed = speed * 0.8f; }
            
            var localSequence = DOTween.Sequence();
            localSequence.Append(  DOTween.To((float value)=>{label.alpha = value;}, 0, 1, speed)   );
            localSequence.Insert(0,   DOTween.To((float value)=>{label.transform.localScale = Vector3.one*value;}, 3, 1, speed).SetEase(Ease.OutBounce)   );
            if(isShaking){
                localSequence.Insert(viewTime * 0.3f,   label.transform.DOShakePosition(viewTime, 20, 30, 90)   );
            }
            return localSequence;
        };

        // Hidden up front so each label stays invisible until its turn in the sequence.
        stageClearElements.labelEarnedEXP.alpha = 0;
        stageClearElements.labelEarnedBill.alpha = 0;
        stageClearElements.labelClearBonusEXP.alpha = 0;
        stageClearElements.labelClearBonusBill.alpha = 0;
        stageClearElements.labelBuffBonusEXP.alpha = 0;
        stageClearElements.labelBuffBonusBill.alpha = 0;
        stageClearElements.labelResultEXP.alpha = 0;
        stageClearElements.labelResultBill.alpha = 0;

        totalSequence.Append(   designInfoNum(stageClearElements.labelEarnedEXP          , false)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelEarnedBill         , false)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelClearBonusEXP      , false)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelClearBonusBill     , false)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelBuffBonusEXP        , false)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelBuffBonusBill       , false)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelResultEXP           , true)    );
        totalSequence.Append(   designInfoNum(stageClearElements.labelResultBill          , true)    );
        return totalSequence;
    }
    
    public Sequence BeginDesignMissionStar(Sequence totalSequence)
    {
        float viewTime = 0.3f;
        for(int k = 0; k < missionFields.Length; ++k){
            var mf = missionFields[k];
			// The index is -1 when the row's mission was not completed in this run.
			var index = Singleton<GameMgr>.Instance.resultMgr.newCompleteMissionIDs.FindIndex((CompleteMission cm)=>{
				return cm.missionID == mf.missionID;
			});
			
            if(0 > index){
                // Stars not newly earned are shown at full alpha at once; whether they are active
                // was already set by SettingMissionFields.
                mf.spriteStar.alpha = 1.0f;
            }
            else{
                // A newly earned star starts hidden, then fades 0.5→1 while shrinking from 8× to
                // 1× over 0.3s, then shakes for 0.3s; each new star adds 0.6s after the previous
                // one.
                mf.spriteStar.alpha = 0.0f;
                var localSequence = DOTween.Sequence();
                localSequence.Append(   DOTween.To((float value)=>{mf.spriteStar.alpha = value;}, 0.5f, 1.0f, viewTime)   );
                localSequence.Insert(0, DOTween.To((float value)=>{mf.spriteStar.transform.localScale = Vector3.one*value;}, 8.0f, 1.0f, viewTime)   );
                localSequence.Append(   mf.spriteStar.transform.DOShakeRotation(viewTime, 30, 10, 90)   );

                totalSequence.Append(localSequence);
            }
        }

        return totalSequence;
    }

    public void SettingDebugInfo()
    {
        labelDebug.gameObject.SetActive(false);
    }

    public void SettingTipInfo()
    {
        // The fallback key is used when the tip pack is empty; otherwise a random entry is taken
        // from the pack.
        var tipKey = "no tip";
        if(0 < Singleton<GameMgr>.Instance.dataMgr.resultTipPack.Count){
            var tipIndex = MT19937.Range(0, Singleton<GameMgr>.Instance.dataMgr.resultTipPack.Count);
            tipKey = Singleton<GameMgr>.Instance.dataMgr.resultTipPack[tipIndex];
        }
        tipElements.labelTip.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(tipKey);
    }
    
    //======sch======
    public void OpenTasks()
    {
        // Pops and runs the first task; since every task chains back here through onFinish, one
        // call drains the whole queue one popup at a time.
        if(0 >= popupTasks.Count){ return; }

        var firstAction = popupTasks[0];
        popupTasks.RemoveAt(0);
        firstAction();
    }
    public void PushTasks()
    {
        // The rating popup is skipped on failure, when the denial count is negative or 2 or more,
        // or when clears are below the threshold for the current denial count (first for 0, second
        // for 1). E.g. 0 denials, first threshold 5, 5 clears shows it.
        var passPopupRateIt = !Singleton<GameMgr>.Instance.resultMgr.HasFlag(ResultFlags.eResultFlagSuccess)
            || 0 > Singleton<GameMgr>.Instance.savedData.rateItDeniedCount
            || 2 <= Singleton<GameMgr>.Instance.savedData.rateItDeniedCount
            || (0 == Singleton<GameMgr>.Instance.savedData.rateItDeniedCount  
                && Singleton<GameMgr>.Instance.dataMgr.conf.rateItFirstCount > Singleton<GameMgr>.Instance.savedData.CountStageClear())
            || (1 == Singleton<GameMgr>.Instance.savedData.rateItDeniedCount 
                && Singleton<GameMgr>.Instance.dataMgr.conf.rateItSecondCount > Singleton<GameMgr>.Instance.savedData.CountStageClear());
        if(!passPopupRateIt){
            var main4 = base.GetComponentInParent<UIRootMain4>();
            popupTasks.Add(()=>{
                main4.commonPopup.Open("POPUP_RATING", null);
                // Closing records one denial; confirming marks the game as rated and opens the
                // rating page.
                main4.commonPopup.onClose += ()=>{ //나가기 버튼
                    Singleton<GameMgr>.Instance.savedData.DeniedRateThisGame(1);
                };
                main4.commonPopup.onConfirm += ()=>{ //확인버튼
                    Singleton<GameMgr>.Instance.savedData.HaveRatedThisGame();
                    GameMgr.OpenRateIt();
                };
                main4.commonPopup.onFinish += OpenTasks;
            });
        }

        //levelup reward
        if(0 < Singleton<GameMgr>.Instance.resultMgr.levelUpCount){
            var main4 = base.GetComponentInParent<UIRootMain4>();
            popupTasks.Add(()=>{
                main4.commonPopup.Open("POPUP_LEVELUP", ()=>{
                    // The second argument gives the popup a reward step for the level-up soft
                    // currency.
                    return main4.commonPopup.WhenReward(Singleton<GameMgr>.Instance.resultMgr.levelUpRewardSoftCurrency, GameEnums.eSoftCurrency);
                });
                main4.commonPopup.onFinish += OpenTasks;
            });
        }

        //beginner tip upgrade
        if(0 < Singleton<GameMgr>.Instance.dataMgr.conf.stageFailureTipCount
            && 0 < Singleton<GameMgr>.Instance.resultMgr.stageFailureCount
            && Singleton<GameMgr>.Instance.resultMgr.stageFailureCount % Singleton<GameMgr>.Instance.dataMgr.conf.stageFailureTipCount == 0){
            var main4 = base.GetComponentInParent<UIRootMain4>();
            // An unowned recommended weapon queues the buy popup. If it is owned, the upgrade
            // popup is queued only when the primary slot holds an item below its max level;
            // otherwise nothing is added.
            if(Singleton<GameMgr>.Instance.savedData.FindInvItemByID(Singleton<GameMgr>.Instance.resultMgr.stagePty.recommendWeaponID) == null){
                popupTasks.Add(()=>{
                    main4.commonPopup.Open("POPUP_WEAPONBUY", null);
                    main4.commonPopup.onConfirm += main4.weaponPanel.OnClickPrimaryWeapon;
                    main4.commonPopup.onFinish += OpenTasks;
                });
            }
            else{
                var primarySK = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(GameEnums.eSlotRangePrimary);
                if(!string.IsNullOrEmpty(primarySK)){
                    var invItem = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(primarySK);
                    if(invItem != null && invItem.level < Singleton<GameMgr>.Instance.dataMgr.GetWeaponMaxLv(invItem.itemID)){
                        popupTasks.Add(()=>{
                            main4.commonPopup.Open("POPUP_UPGRADE", null);
                            main4.commonPopup.onConfirm += main4.weaponPanel.OnClickPrimaryWeapon;
                            main4.commonPopup.onFinish += OpenTasks;
                        });
                    }
                }
            }
        }
    }

    public void AchievementAndLeaderBoard()
    {
        // Hero EXP is reported as the leaderboard score on every result, success or failure.
        Singleton<GameMgr>.Instance.gameSigner.ReportScore(Singleton<GameMgr>.Instance.savedData.heroEXP,"YOUR_LEADERBOARD_ID",null);

        // The episode is credited only on success and only when the stage property is known.
        if(Singleton<GameMgr>.Instance.resultMgr.HasFlag(ResultFlags.eResultFlagSuccess)
        && Singleton<GameMgr>.Instance.resultMgr.stagePty != null){
            var sp = Singleton<GameMgr>.Instance.resultMgr.stagePty;
            Singleton<GameMgr>.Instance.achieveKeeper.ClearedEpisode(sp.epID, sp.stageID);
        }

        if(0 < Singleton<GameMgr>.Instance.resultMgr.newCompleteMissionIDs.Count){
            // Reports how many stars were newly earned in this run.
            Singleton<GameMgr>.Instance.achieveKeeper.AcquiredStar(Singleton<GameMgr>.Instance.resultMgr.newCompleteMissionIDs.Count);
        }

        if(0 < Singleton<GameMgr>.Instance.resultMgr.levelUpCount){
            Singleton<GameMgr>.Instance.achieveKeeper.LevelUp(Singleton<GameMgr>.Instance.savedData.heroLv);
        }
    }



    public void OnClickBackToMap()
    {
        var main4 = base.GetComponentInParent<UIRootMain4>();
        main4.goBtnMap.SendMessage("OnClick");
    }

    public void OnClickMoreBonus()
    {
        var main4 = base.GetComponentInParent<UIRootMain4>();
        main4.shopPanel.OpenByCategory(GameEnums.eShopBuff);
    }
    
    public void OnChangedLang()
    {
        // Refreshes only the language-dependent mission texts and picks a new random tip; the
        // reward numbers are not rebuilt.
        UIReadyPanel1.SettingMissionFields(missionFields, Singleton<GameMgr>.Instance.resultMgr.stagePty);
        SettingTipInfo();
    }
}
