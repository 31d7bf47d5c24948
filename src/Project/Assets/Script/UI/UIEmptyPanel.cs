/*
 * Runs the main lobby panel. On enable it hides the top-menu daily alarm, raises the bottom menu,
 * registers itself with the navigation stack, and shows startup popups one at a time. It also
 * refreshes achievement and mission state, shows a daily-alarm badge when there is text for it,
 * and reveals at most one promotion package, whose remaining time is counted down in a coroutine.
 * Popups chain through popupTasks: PushPopupTask queues closures, OpenPopupTask runs the first
 * one, and each closure's onFinish handler calls OpenPopupTask again, so the next popup opens only
 * after the previous one finishes. The other public methods are button handlers, and the
 * sign-in-dependent views retry through WithSign after a failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class UIEmptyPanel : MonoBehaviour
{
    public const float baseAlpha = 0.7058824f;

    /// <summary>
    /// FIFO queue of popup openers taken from index 0. Each entry must bind an onFinish handler
    /// that calls OpenPopupTask, or the chain stops after that entry.
    /// </summary>
    public List<Action> popupTasks = new List<Action>();
    public UISprite spriteBlack;
    public GameObject goDailyAlarm;
    public UILabel labelDailyAlarm;
    public GameObject goPromotionPackageFrame;
    public UILabel labelPackageLeftTime;
    public UILabel labelPackageName;
    /// <summary>
    /// Matched against the promotion manager's package name by GameObject name, so each object's
    /// name has to equal the package name it shows.
    /// </summary>
    public GameObject[] arGoPromotionPack;
    
    void OnDisable()
    {
        // Turns the daily alarm back on after OnEnable turned it off. The null checks cover having
        // no UIRootMain4 parent or top menu at that moment.
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        if ( null != main
            && null != main.uiTopMenu ) {
            main.uiTopMenu.UpdateDailyAlarm(true);
        }
    }
    
    void OnEnable()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.uiTopMenu.UpdateDailyAlarm(false);
        main.uiBottomMenu.MenuUp();
        
        // 네비게이션 처리
        main.navi.Reset();
        // Reset first so this panel is the only navigation entry. The first callback goes through
        // main.QuitAction with ComeAction, and the second calls ComeAction directly.
        main.navi.Push(gameObject.GetInstanceID()
                      , delegate() { main.QuitAction(ComeAction); }
                      , delegate() { ComeAction(); }
                      );

        // 팝업들을 체인으로 엮는다.
        this.PushPopupTask();
        // Queueing runs before dequeuing, so the first queued popup opens now and later ones open
        // from its onFinish.
        this.OpenPopupTask();

        // 업적 완료 상태의 갯수를 업데이트
        Singleton<GameMgr>.Instance.achieveKeeper.SyncCompletionAchievers();
        // 데일리 미션 갱신 시도
        Singleton<GameMgr>.Instance.missionMgr.TryReadyDailyMissions();
        // Missions are readied before GetDailyAlarmString reads them, so the badge reflects the
        // refreshed state.
        Singleton<GameMgr>.Instance.missionMgr.TryReadyAttendanceMission();
        // 데일리 미션 획득 가능한 것이 있다면 배지에 그것에 대한 표지
        string dailyAlarm = Singleton<GameMgr>.Instance.missionMgr.GetDailyAlarmString();
        if ( string.IsNullOrEmpty(dailyAlarm) )
        {
            goDailyAlarm.SetActive(false);
        }
        else
        {
            goDailyAlarm.SetActive(true);
            labelDailyAlarm.text = dailyAlarm;
            // Scale is reset to zero before tweening to 1 over 0.8 s, so the badge animates in on
            // each enable.
            goDailyAlarm.transform.localScale = Vector3.zero;
            goDailyAlarm.transform.DOScale(1.0f, 0.8f).SetEase(Ease.OutBack);
        }
        Singleton<GameMgr>.Instance.promotionMgr.UpdatePromotionPack(
            Singleton<GameMgr>.Instance.savedData.cachedHighStageID
            );
        // All promotion objects are hidden first, and only a matched package below turns the frame
        // and its own object back on.
        goPromotionPackageFrame.SetActive(false);
        for ( int i = 0; i < arGoPromotionPack.Length; ++ i ) {
            arGoPromotionPack[i].SetActive(false);
        }
        
        string packName = 
            Singleton<GameMgr>.Instance.promotionMgr.TryViewPackageName();
        if ( ! string.IsNullOrEmpty(packName) ) {
            for ( int i = 0; i < arGoPromotionPack.Length; ++ i ) {
                // The first object whose name matches wins and the loop breaks. With no match, the
                // frame stays hidden.
                if ( arGoPromotionPack[i].name != packName ) {
                    continue;
                }
                goPromotionPackageFrame.SetActive(true);
                arGoPromotionPack[i].SetActive(true);
                labelPackageName.text =
                    Singleton<GameMgr>.Instance.dataMgr.GetLang(
                        Singleton<GameMgr>.Instance.promotionMgr.cachedPromotionPack.nk
                        );
                StartCoroutine(UpdatePackageLeftTime());
                break;
            }
        }
    }
    
    /// <summary>
    /// Updates the left-time label once per second. It stops when the promotion manager or its
    /// cached data is gone, when exposureItemID is not positive, or when the formatted time is
    /// empty. It then shrinks the frame to 0.1 over 0.3 s, hides it, and resets its scale to one so
    /// the next showing starts at full size.
    /// </summary>
    IEnumerator UpdatePackageLeftTime()
    {
        while ( true ) {
            if ( null == Singleton<GameMgr>.Instance.promotionMgr ) {
                break;
            }
            if ( null == Singleton<GameMgr>.Instance.promotionMgr.cachedSpd ) {
                break;
            }
            if ( 0 >= Singleton<GameMgr>.Instance.promotionMgr.cachedSpd.exposureItemID ) {
                break;
            }
            // Remaining time is exposureTime minus the current UTC Unix timestamp. For example,
            // exposureTime 5000 at timestamp 4000 leaves 1000.
            long leftExposureTime = Singleton<GameMgr>.Instance.promotionMgr.cachedSpd.exposureTime - GHelper.GetUnixTimestampWithUtc();
            string leftTimeString = UIBuffItem.LeftTimeString(leftExposureTime);
            // An empty string from LeftTimeString counts as expiry and ends the loop.
            if ( string.IsNullOrEmpty(leftTimeString) ) {
                break;
            }
            labelPackageLeftTime.text = leftTimeString;
            yield return new WaitForSeconds(1.0f);
        }
        // 보여지는 패키지의 남은 시간이 만료되었다면 이 프레임을 감춘다.
        goPromotionPackageFrame.transform.DOScale(0.1f, 0.3f).OnComplete(() => {
            goPromotionPackageFrame.SetActive(false);
            goPromotionPackageFrame.transform.localScale = Vector3.one;
        });
    }
    
    /// <summary>
    /// Sends OnClick to the main empty-panel button. Both navigation callbacks registered in
    /// OnEnable lead here.
    /// </summary>
    void ComeAction()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.goBtnEmpty.SendMessage("OnClick");
    }
    
    public void OnClickCallHome()
    {
        Singleton<GameMgr>.Instance.ralrovoPluginMgr.ShopDeveloperSiteGoogle("http://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID");
    }
    
    /// <summary>
    /// If showing achievements fails, it signs in through WithSign and retries once with a null
    /// callback, so a second failure is not retried.
    /// </summary>
    public void OnViewAchievements()
    {
        Singleton<GameMgr>.Instance.gameSigner.ShowAchievementsUI(
            delegate( bool success ) {
                if ( false == success ) {
                    WithSign( delegate() {
                        Singleton<GameMgr>.Instance.gameSigner.ShowAchievementsUI(null);
                    } );
                }
            });
    }
    
    /// <summary>
    /// Same sign-in-then-retry flow as OnViewAchievements, applied to the leaderboard.
    /// </summary>
    public void OnViewLeaderboards()
    {
        Singleton<GameMgr>.Instance.gameSigner.ShowLeaderboardUI(
            delegate( bool success ) {
                if ( false == success ) {
                    WithSign( delegate() {
                        Singleton<GameMgr>.Instance.gameSigner.ShowLeaderboardUI(null);
                    } );
                }
            });
    }
    
    public void OnClickRateIt()
    {
        Application.OpenURL("market://details?id=YOUR_PACKAGE_NAME");
    }
    
    /// <summary>
    /// Locks the screen with the wall panel during sign-in and unlocks it in the callback whatever
    /// the outcome. On success it runs successAction and then syncs to the cloud. On failure it
    /// opens the login-failure popup.
    /// </summary>
    public void WithSign(System.Action successAction)
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.wallPanel.LockWithAnim();

        Singleton<GameMgr>.Instance.gameSigner.SignIn(delegate( bool success ) {
            main.wallPanel.UnlockWithAnim();
            if ( success ) {
                successAction();
                Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();
            }
            else {
                main.commonPopup.Open("POPUP_TITLE_LOGIN_FAIL");
            }
        });
    }
    
    public void OnClickFacebook()
    {
        Application.OpenURL("https://www.facebook.com/velrovoplayen");
    }
    
    public void OnClickDailyAttend()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.goBtnDailyAttend.SendMessage("OnClick");
    }
    
    /// <summary>
    /// Queues up to two popups, rating first and then the graphics-setting notice, each only when
    /// its saved flag calls for it. Their handlers are attached when the popup opens, not when it
    /// is queued.
    /// </summary>
    public void PushPopupTask()
    {
        {
            if ( Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagHaveToRateIt) ) {
                UIRootMain4 main = GetComponentInParent<UIRootMain4>();
                popupTasks.Add(delegate {
                    main.commonPopup.Open("POPUP_RATING");
                    // Closing records a denial, and confirming records the rating and calls
                    // GameMgr.OpenRateIt. onFinish clears the rate flag and advances the chain.
                    main.commonPopup.onClose += delegate {
                        Singleton<GameMgr>.Instance.savedData.DeniedRateThisGame(1);
                    };
                    main.commonPopup.onConfirm += delegate {
                        Singleton<GameMgr>.Instance.savedData.HaveRatedThisGame();
                        GameMgr.OpenRateIt();
                    };
                    main.commonPopup.onFinish += delegate {
                        Singleton<GameMgr>.Instance.savedData.RemSavedStatus(SavedFlags.eSavedFlagHaveToRateIt);
                        this.OpenPopupTask();
                    };
                });
            }
        }
        {
            // 해상도 팝업 첫 오픈 시 방해팝업 띄우기.
            if ( false == Singleton<GameMgr>.Instance.savedData.HasTempStatus(TempStatus.eTempOpenedResolutionPopup) ) {
                UIRootMain4 main = GetComponentInParent<UIRootMain4>();
                popupTasks.Add(delegate {
                    main.commonPopup.Open("POPUP_GRAPHIC_SETTING_NOTIFICATION");
                    main.commonPopup.onConfirm += delegate {
                        // 해상도 버튼 누르기.
                        main.goBtnSetting.SendMessage("OnClick");
                    };
                    main.commonPopup.onFinish += delegate {
                        // Increments the temp status that the check above tests before queueing
                        // this notice again, then advances the chain.
                        Singleton<GameMgr>.Instance.savedData.IncTempStatus(TempStatus.eTempOpenedResolutionPopup);
                        this.OpenPopupTask();
                    };
                });
            }
        }
    }
    
    public void OpenPopupTask()
    {
        // An empty queue ends the chain quietly.
        if ( 0 >= popupTasks.Count ) {
            return;
        }
        Action popupTask = popupTasks[0];
        // Removed before the call, so a nested OpenPopupTask from inside the task moves on to the
        // next entry instead of rerunning this one.
        popupTasks.RemoveAt(0);
        // 위 팝업이 파이널리 종료되면 OpenPopupTask()가 호출되도록 onFinish 델리게이트가 바인된 상태여야 한다.
        popupTask();
    }
    
    /// <summary>
    /// Opens the shop on the recommended category.
    /// </summary>
    public void OnClickPromotionPackage()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.shopPanel.OpenByCategory(GameEnums.eShopRecommend);
    }
}
