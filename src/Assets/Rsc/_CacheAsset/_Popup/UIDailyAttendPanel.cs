/*
 * The container for the daily tab. Enabling it hides the top-menu daily alarm, collapses the
 * bottom menu, registers on navigation, readies its three child views and clears the temporary
 * daily alarm status.
 */
using UnityEngine;

public class UIDailyAttendPanel : MonoBehaviour
{
    public UIDailyReward dailyReward;

    public UIDailyMissionScrollView dailyMissionScrollView;

    public UIDailyMissionReward dailyMissionReward;

    /// <summary>
    /// Turns the daily alarm display back on, then clears the status again unless the app is
    /// quitting or GameMgr is gone.
    /// </summary>
    void OnDisable()
    {
        var main4 = GetComponentInParent<UIRootMain4>();
        if( null != main4 && null != main4.uiTopMenu ) main4.uiTopMenu.UpdateDailyAlarm(true);
        
        if( false == Singleton<GameMgr>.isQuitting && null != Singleton<GameMgr>.Instance )
        {
            Singleton<GameMgr>.Instance.savedData.RemTempStatus(TempStatus.eTempHasAlarmDaily);    
        }
    }

    void OnEnable()
    {
        var main4 = GetComponentInParent<UIRootMain4>();
        main4.uiTopMenu.UpdateDailyAlarm(false);
        main4.uiBottomMenu.MenuDown();
        main4.navi.Push(gameObject.GetInstanceID(), null,
            () =>
            {
                main4.goBtnDailyAttend.SendMessage("OnClick");
            }
        );
        
        dailyReward.OnEnableByReady();
        dailyMissionScrollView.OnEnableDailyMissionItems();
        dailyMissionReward.OnEnableDailyMissionReward();
        
        Singleton<GameMgr>.Instance.savedData.RemTempStatus(TempStatus.eTempHasAlarmDaily);
    }
}
