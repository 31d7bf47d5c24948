/*
 * One daily mission row. OnEnableByReady binds a DailyMission, fills the texts, animates progress
 * and subscribes to the mission's complete and paid events, and OnDisable removes those handlers.
 * The setup and both events call ChangedBtnStatus, which shows one of three controls. Get claims
 * the reward through missionMgr, and Start opens the screen tied to the mission type.
 */
using UnityEngine;
using DG.Tweening;

public class UIDailyMissionItem : MonoBehaviour
{
    /// <summary>
    /// The bound mission. It is set only by OnEnableByReady, and the click handlers return early
    /// while it is null.
    /// </summary>
    DailyMission missionDaily;
    public UILabel labelContent;
    public UILabel labelProgress;
    public UIProgressBar progressBar;
    public UISprite iconReward;
    public UILabel labelRewardQty;

    public GameObject goStartBtn;
    public UILabel labelStart;
    public GameObject goGotBtn;
    public UILabel labelGotText;
    public GameObject goCheckBox;

    void OnDisable()
    {
        missionDaily.onComplete -= OnCompleteDailyMission;
        missionDaily.onPaid -= OnPaidDailyMissionReward;
    }

    public void OnEnableByReady(DailyMission thatMissionDaily)
    {
        missionDaily = thatMissionDaily;
        OnChangedLang();

        // The ratio is current over target, and the tween lasts 1.5 times that ratio. For example,
        // 3/10 fills to 0.3 over 0.45s, while a finished 10/10 takes 1.5s. OutBack briefly
        // overshoots the target.
        labelProgress.text = GHelper.TryStringFormat("{0}/{1}", thatMissionDaily.cachedSDM.currentValue, thatMissionDaily.cachedSDM.targetValue);
        var ratioValue = (float) thatMissionDaily.cachedSDM.currentValue / thatMissionDaily.cachedSDM.targetValue;
        DOTween.To(
            (d) =>
            {
                progressBar.value = d;
            },
            0f, ratioValue, ratioValue * 1.5f).SetEase(Ease.OutBack);

        var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(thatMissionDaily.cachedRewardID);
        iconReward.spriteName = itemData.img;
        labelRewardQty.text = GHelper.TryStringFormat("{0}", thatMissionDaily.cachedRewardQty);
        
        // These handlers are subscribed once per call. OnDisable removes them, so each
        // enable/disable pair stays balanced.
        missionDaily.onComplete += OnCompleteDailyMission;
        missionDaily.onPaid += OnPaidDailyMissionReward;
        
        ChangedBtnStatus();
    }

    /// <summary>
    /// Paid is checked first, so a mission flagged both paid and complete shows the checkbox.
    /// Complete alone shows the claim button, and anything else shows the start button.
    /// </summary>
    void ChangedBtnStatus()
    {
        if (missionDaily.HasStatus(MissionStatus.ePaid))
        {
            goGotBtn.SetActive(false);
            goCheckBox.SetActive(true);
            goStartBtn.SetActive(false);
        }
        else if (missionDaily.HasStatus(MissionStatus.eComplete))
        {
            goGotBtn.SetActive(true);
            goCheckBox.SetActive(false);
            goStartBtn.SetActive(false);
        }
        else
        {
            goGotBtn.SetActive(false);
            goCheckBox.SetActive(false);
            goStartBtn.SetActive(true);
        }
    }

    void OnCompleteDailyMission(int missionID)
    {
        ChangedBtnStatus();
    }

    void OnPaidDailyMissionReward(int missionID)
    {
        ChangedBtnStatus();
    }

    public void OnChangedLang()
    {
        labelContent.text = missionDaily.GetContent();
        // The localization keys for these two labels are their GameObject names.
        labelGotText.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(labelGotText.gameObject.name);
        labelStart.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(labelStart.gameObject.name);
    }

    public void OnBtnGetClick()
    {
        if (null == missionDaily) return;
        
        ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(missionDaily.cachedRewardID);
        if (null == itemData) return;
        
        // A stamina refill reward is refused while stamina is at or above capacity. Capacity is
        // the level's stamina plus staminaEx. For example, 30 + 5 with current stamina 35 opens
        // the full popup instead of paying.
        if (itemData.HasProperty(GameEnums.eStaminaRF))
        {
            var heroLv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv);
            var stamina = heroLv.stamina + Singleton<GameMgr>.Instance.savedData.staminaEx;
            if (stamina <= Singleton<GameMgr>.Instance.savedData.stamina)
            {
                var main4 = GetComponentInParent<UIRootMain4>();
                main4.commonPopup.Open("POPUP_FOOD_FULL");
                return;
            }
        }
        
        Singleton<GameMgr>.Instance.missionMgr.TryPayDailyMission(missionDaily);
    }

    public void OnBtnStartClick()
    {
        if (null == missionDaily) return;

        var missionDailyData = missionDaily.missionDailyData;
        var main4 = GetComponentInParent<UIRootMain4>();
        // Mission types not listed here do nothing. Kill, clear, collect and use-boost missions
        // all open the map.
        switch (missionDailyData.missionType)
        {
        case GameEnums.eMissionDailyKillZombie:
        case GameEnums.eMissionDailyClearStage:
        case GameEnums.eMissionDailyCollectSoftCurrency:
        case GameEnums.eMissionDailyUseBoost:
            {
                main4.goBtnMap.SendMessage("OnClick");
                break;
            }
        case GameEnums.eMissionDailyUpgradeWeapon:
            {
                main4.goBtnWeapon.SendMessage("OnClick");
                break;
            }
        case GameEnums.eMissionDailyUpgradeBoost:
            {
                main4.powerupPanel.GoToPowerUpWithBoost();
                break;
            }
        case GameEnums.eMissionDailyUpgradeDropItem:
            {
                main4.powerupPanel.GoToPowerUpWithDropItem();
                break;
            }
        }
    }
}
