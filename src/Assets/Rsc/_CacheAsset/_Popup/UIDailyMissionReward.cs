/*
 * The reward box for the mission returned by missionMgr.GetDailyMissionComplete. It shows that
 * mission's reward and one of three states: claim button, checkbox or in-progress label. The state
 * follows the mission's complete and paid events.
 */
using UnityEngine;
using DG.Tweening;

public class UIDailyMissionReward : MonoBehaviour
{
    public UISprite spriteRewardIcon;
    public UILabel labelRewardQty;

    public GameObject goGotBtn;
    public GameObject goCheckBox;
    public UILabel labelInProgress;

    DailyMission missionDaily;

    /// <summary>
    /// The field stays null when no mission was found, so there is nothing to unsubscribe in that
    /// case.
    /// </summary>
    public void OnDisable()
    {
        if (null != missionDaily)
        {
            missionDaily.onComplete -= OnCompleteDailyMission;
            missionDaily.onPaid -= OnPaidDailyMissionReward;
        }
    }

    public void OnEnableDailyMissionReward()
    {
        missionDaily = Singleton<GameMgr>.Instance.missionMgr.GetDailyMissionComplete();
        // With no mission, the icon and quantity keep their previous contents and no handlers are
        // attached.
        if (null == missionDaily) return;
        
        ItemData getitem = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(missionDaily.cachedRewardID);
        spriteRewardIcon.spriteName = getitem.img;
        labelRewardQty.text = GHelper.TryStringFormat("x {0}", missionDaily.cachedRewardQty);
        
        missionDaily.onComplete += OnCompleteDailyMission;
        missionDaily.onPaid += OnPaidDailyMissionReward;
        
        ChangedBtnStatus();
    }
    
    void ChangedBtnStatus()
    {
        // Paid takes priority over complete, in the same way as the mission rows.
        if (missionDaily.HasStatus(MissionStatus.ePaid))
        {
            goGotBtn.SetActive(false);
            goCheckBox.SetActive(true);
            labelInProgress.gameObject.SetActive(false);
        }
        else if (missionDaily.HasStatus(MissionStatus.eComplete))
        {
            goGotBtn.SetActive(true);
            goCheckBox.SetActive(false);
            labelInProgress.gameObject.SetActive(false);
        }
        else
        {
            goGotBtn.SetActive(false);
            goCheckBox.SetActive(false);
            labelInProgress.gameObject.SetActive(true);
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

    public void OnBtnGetClick()
    {
        // Asks missionMgr for the mission again instead of using the bound field.
        var missionDaily = Singleton<GameMgr>.Instance.missionMgr.GetDailyMissionComplete();
        if (null == missionDaily) return;
        
        Singleton<GameMgr>.Instance.missionMgr.TryPayDailyMission(missionDaily);
    }
}
