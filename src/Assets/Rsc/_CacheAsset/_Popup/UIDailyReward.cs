/*
 * The daily attendance calendar. OnEnableByReady plays a staggered entrance, then fills the frames
 * from missionMgr.cachedSAM. The frames before the last index are consecutive days, starting the
 * day before the current one, so index 1 is today. Index 7 is reserved for the next special
 * reward, and a grade above 1 marks a special entry whose reward is shown early. A successful
 * claim of today's reward pops the icon and fills the frames again.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class UIRewardFrame
{
    public GameObject goRoot;
    public UILabel labelDay;
    public UISprite spriteRewardIcon;
    public UILabel labelRewardQty;
}

public class UIDailyReward : MonoBehaviour
{
    /// <summary>
    /// The sprite shown in place of a reward that is not yet revealed.
    /// </summary>
    const string SPRITE_NAME_QUEST_MARK = "NewUI_QuestionMark";

    public GameObject goTodayRoot;
    public UISprite spriteTodayIcon;
    public UILabel labelTodayQty;
    public UILabel labelTodayProgress;
    public GameObject goTodayGotBtn;
    public GameObject goTodayCheckBox;
    
    public UIRewardFrame[] arRewardFrame;
    public Color prevColorTint;
    public Color highColorTint;
    public Color nextColorTint;

    /// <summary>
    /// The day distance of the next special reward, kept so OnChangedLang can rebuild the label
    /// text.
    /// </summary>
    private int afterDay;  		// '내일' 보상에 대한 (OnChangedLang때 문에)
    
	public void OnEnableByReady()
	{
        SequenceAction();
        SettingUIRewardFrame();
	}

    void SequenceAction()
    {
        var sequence = DOTween.Sequence();
        sequence.Append(DOVirtual.DelayedCall(0.01f, () =>
            {
            }));
        
        int rewardFrameCount = 0;
        for (rewardFrameCount = 0; rewardFrameCount < arRewardFrame.Length; ++rewardFrameCount)
        {
            var go = arRewardFrame[rewardFrameCount].goRoot;
            var rewardRectTrans = go.transform;
            rewardRectTrans.localScale = Vector3.zero;
            // Frames pop in 0.03s apart. For example, frame 3 starts at 0.09s and scales from 0 to
            // 1 over 0.6s.
            sequence.Insert(0.03f * rewardFrameCount, rewardRectTrans.DOScale(1f, 0.6f).SetEase(Ease.OutBack));

            // Only today's frame also fills its sprite from 0 to 1 over 1.2s.
            if (rewardFrameCount == 1)      // 오늘
            {
                var sprite = go.GetComponent<UISprite>();
                if (null != sprite)
                {
                    sequence.Insert(0.03f * rewardFrameCount, DOTween.To(
                        (d) =>
                        {
                            sprite.fillAmount = d;
                        },
                        0f, 1.0f, 1.2f));
                }
            }
        }

        goTodayRoot.transform.localScale = Vector3.zero;
        // After the loop the index equals the frame count, so the today box starts last. With
        // eight frames it starts at 0.24s.
        sequence.Insert(0.03f * rewardFrameCount, goTodayRoot.transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack));
    }
    
    void SettingUIRewardFrame()
    {
        var attendanceMission = Singleton<GameMgr>.Instance.missionMgr.cachedSAM;
        
        // Skips the last frame, which is filled separately as the next-special frame.
        for (int i = 0; i < arRewardFrame.Length - 1; ++i)
        {
            var uiRewardFrame = arRewardFrame[i];

            // Frame i shows day - 1 + i. For example, on day 5 frame 0 is day 4, frame 1 is day 5
            // and frame 6 is day 10.
            var itemDay = attendanceMission.day - 1 + i;
            var itemAttenIdx = Singleton<GameMgr>.Instance.dataMgr.DayToDailyAttendanceIndex(itemDay);
            var dailyAttendance = Singleton<GameMgr>.Instance.dataMgr.GetDailyAttendanceByIndex(itemAttenIdx);

            // Past days are revealed, and so are future special days. Today is revealed only once
            // it is paid, and every other frame shows the question mark.
            var isView = false;
            
            // 현재값을 체크 (보통이라거나 스페셜이라거나 이런 세부 룰 따름)
            if (attendanceMission.day > itemDay)
            {
                isView = true;
            }
            else if (1 < dailyAttendance.grade)
            {
                isView = true;
            }
            else if (itemDay == attendanceMission.day)
            {
                if (MSUtil.Has(attendanceMission.status, MissionStatus.ePaid))
                {
                    isView = true;
                }
            }
            
            // 프레임 색
            var colorTint = nextColorTint;
            // Today and earlier days get the previous tint, future special days get the high tint,
            // and other future days get the next tint.
            if (attendanceMission.day >= itemDay)
            {
                colorTint = prevColorTint;
            }
            else if (1 < dailyAttendance.grade)
            {
                colorTint = highColorTint;
            }

            SettingRewardFrameElement(uiRewardFrame, dailyAttendance, itemDay, isView, colorTint);
        }

        #region after
        // Starts at tomorrow and advances until it finds an entry with grade above 1. For example,
        // on day 5 with the next special on day 7, the frame shows 2.
        var idx = attendanceMission.day + 1;
        while (true)
        {
            var afterAttenIdx = Singleton<GameMgr>.Instance.dataMgr.DayToDailyAttendanceIndex(idx);
            var afterAttendance = Singleton<GameMgr>.Instance.dataMgr.GetDailyAttendanceByIndex(afterAttenIdx);
            if (null != afterAttendance && 1 < afterAttendance.grade)
            {
                var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(afterAttendance.rewardID);
                
                var contentFormat = Singleton<GameMgr>.Instance.dataMgr.GetLang("LabelAfterNumber");
                var uiRewardFrame = arRewardFrame[7];
                afterDay = idx - attendanceMission.day;
                uiRewardFrame.labelDay.text = GHelper.TryStringFormat(contentFormat, idx - attendanceMission.day);
                uiRewardFrame.spriteRewardIcon.spriteName = itemData.img;
                uiRewardFrame.labelRewardQty.text = GHelper.TryStringFormat("x {0}", afterAttendance.rewardQty);
                break;
            }

            ++idx;
        }
        #endregion
        
        #region today
        var todayAttenIdx = Singleton<GameMgr>.Instance.dataMgr.DayToDailyAttendanceIndex(attendanceMission.day);
        var todayData = Singleton<GameMgr>.Instance.dataMgr.GetDailyAttendanceByIndex(todayAttenIdx);
        
        #region  해금조건 - 좋은거
        // Today's reward is revealed once paid or when today is special. Otherwise the question
        // mark is shown with an empty quantity.
        if( MSUtil.Has(attendanceMission.status, MissionStatus.ePaid) || 1 < todayData.grade )
        {
            var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(todayData.rewardID);
            spriteTodayIcon.spriteName = itemData.img;
            labelTodayQty.text = GHelper.TryStringFormat("x {0}", todayData.rewardQty);
        }
        else
        {
            spriteTodayIcon.spriteName = SPRITE_NAME_QUEST_MARK;
            labelTodayQty.text = string.Empty;
        }
        #endregion

        // The today controls follow the same priority as the mission rows: paid first, then
        // complete, then in progress.
        if (MSUtil.Has(attendanceMission.status, MissionStatus.ePaid))
        {
            labelTodayProgress.gameObject.SetActive(false);
            goTodayGotBtn.SetActive(false);
            goTodayCheckBox.SetActive(true);
        }
        else if (MSUtil.Has(attendanceMission.status, MissionStatus.eComplete))
        {
            labelTodayProgress.gameObject.SetActive(false);
            goTodayGotBtn.SetActive(true);
            goTodayCheckBox.SetActive(false);
        }
        else
        {
            labelTodayProgress.gameObject.SetActive(true);
            goTodayGotBtn.SetActive(false);
            goTodayCheckBox.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// A null entry is treated like a hidden one and shows the day number with the question mark.
    /// The tint is applied to both the day label and the frame sprite.
    /// </summary>
    void SettingRewardFrameElement(UIRewardFrame uiRewardFrame, DailyAttendance dailyAttendance, int day, bool isView, Color colorTint)
    {
        

        if( null == dailyAttendance || false == isView)
        {
            uiRewardFrame.labelDay.text = GHelper.TryStringFormat("{0}", day);
            uiRewardFrame.spriteRewardIcon.spriteName = SPRITE_NAME_QUEST_MARK;
            uiRewardFrame.labelRewardQty.text = string.Empty;
        }
        else
        {
            var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(dailyAttendance.rewardID);
            uiRewardFrame.labelDay.text = GHelper.TryStringFormat("{0}", day);
            uiRewardFrame.spriteRewardIcon.spriteName = itemData.img;
            uiRewardFrame.labelRewardQty.text = GHelper.TryStringFormat("x {0}", dailyAttendance.rewardQty);
        }

        
        uiRewardFrame.labelDay.color = colorTint;
        var frameSprite = uiRewardFrame.goRoot.GetComponent<UISprite>();
        frameSprite.color = colorTint;
    }
    
    public void OnClickTodayReward()
    {
        // Only a successful payment pops the icon and refills the frames, which marks today as
        // paid.
        if (
            Singleton<GameMgr>.Instance.missionMgr.TryPayTodayAttendanceReward())
        {
            spriteTodayIcon.transform.localScale = Vector3.zero;
            spriteTodayIcon.transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack);
            SettingUIRewardFrame();
        }
    }

    /// <summary>
    /// Rebuilds only the next-special label, because the other day labels are plain numbers.
    /// </summary>
    public void OnChangedLang()
    {
        var contentFormat = Singleton<GameMgr>.Instance.dataMgr.GetLang("LabelAfterNumber");
        var uiRewardFrame = arRewardFrame[7];
        uiRewardFrame.labelDay.text = GHelper.TryStringFormat(contentFormat, afterDay);
    }
}
