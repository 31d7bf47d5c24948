/*
 * Keeps the top bar's stamina, soft and hard currency labels and the daily mission alarm in step
 * with saved data. OnEnable subscribes to the mission manager at once but defers the saved-data
 * subscriptions to BindingCoroutine. That coroutine waits frame by frame until savedData exists,
 * then triggers each change notifier once so the labels show current values. OnDisable removes
 * these handlers, checking each manager for null first. The alarm bubble scales in and out with
 * DOTween, and any running tween is killed before a new one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UITopMenu : MonoBehaviour
{
    public GameObject goBtnSetting;
    
    public UISprite spriteStamina;
    public UILabel labelStamina;
    
    public UISprite spriteSoftCurrency;
    public UILabel labelSoftCurrency;
    
    public UISprite spriteHardCurrency;
    public UILabel labelHardCurrency;

    /// <summary>
    /// Gate for the alarm bubble: while it is false, OnChangedDailyAlarm hides the bubble whatever
    /// the mission content is.
    /// </summary>
    public bool isViewAlarm = false;
    
    public GameObject goDailyAlarm;
    public UILabel labelDailyAlarm;

    void OnEnable()
    {
        // The bubble starts hidden on every enable and reappears only through OnChangedDailyAlarm.
        goDailyAlarm.SetActive(false);
        if (null != Singleton<GameMgr>.Instance.missionMgr)
        {
            Singleton<GameMgr>.Instance.missionMgr.onChangedDailyAlarm += OnChangedDailyAlarm;
        }
        
        StartCoroutine(BindingCoroutine());
    }

    void OnDisable()
    {
        if (null == Singleton<GameMgr>.Instance)
        {
            return;
        }
        
        if (null != Singleton<GameMgr>.Instance.missionMgr)
        {
            Singleton<GameMgr>.Instance.missionMgr.onChangedDailyAlarm -= OnChangedDailyAlarm;
        }
        
        if (null != Singleton<GameMgr>.Instance.savedData)
        {
            Singleton<GameMgr>.Instance.savedData.onExpirationItem -= OnExpirationItem;
            Singleton<GameMgr>.Instance.savedData.onChangedStamina -= OnChangedStamina;
            Singleton<GameMgr>.Instance.savedData.onChangedSoftCurrency -= OnChangedSoftCurrency;
            Singleton<GameMgr>.Instance.savedData.onChangedHardCurrency -= OnChangedHardCurrency;
        }
    }

    IEnumerator BindingCoroutine()
    {
        // Polls once per frame, because savedData may not exist yet when the menu is enabled.
        while (null == Singleton<GameMgr>.Instance.savedData)
        {
            yield return null;
        }
        
        Singleton<GameMgr>.Instance.savedData.onExpirationItem += OnExpirationItem;
        
        Singleton<GameMgr>.Instance.savedData.onChangedStamina += OnChangedStamina;
        // Called right after subscribing so the label is filled in before any real change happens;
        // the two currency pairs below follow the same pattern.
        Singleton<GameMgr>.Instance.savedData.OnChangedStamina();
        
        Singleton<GameMgr>.Instance.savedData.onChangedSoftCurrency += OnChangedSoftCurrency; 
        Singleton<GameMgr>.Instance.savedData.OnChangedSoftCurrency();
        
        Singleton<GameMgr>.Instance.savedData.onChangedHardCurrency += OnChangedHardCurrency;
        Singleton<GameMgr>.Instance.savedData.OnChangedHardCurrency();
    }

    public void OnChangedStamina(long stamina, long max)
    {
        // When the unlimited item is active, that method has already written its text, so the
        // count is skipped; the tween plays in both cases.
        if (false == OnChangedStaminaUnlimited())
        {
            labelStamina.text = GHelper.TryStringFormat("{0}/{1}", stamina, max);
        }
        
        GHelper.BeginUITweener(labelStamina.gameObject);
    }

    public bool OnChangedStaminaUnlimited()
    {
        var findItem = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(Singleton<GameMgr>.Instance.dataMgr.cachedStaminaULItemID);
        // The item counts only while its expiration is later than the current UTC Unix timestamp:
        // with expiration 1000, the unlimited text shows at 999, and at 1000 the label falls back
        // to the count.
        if (null != findItem && findItem.expiration > GHelper.GetUnixTimestampWithUtc())
        {
            labelStamina.text = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog("Key_Food_Unlimited");

            return true;
        }

        return false;
    }
    
    public void OnExpirationItem(string serialKey)
    {
        // Any item expiring re-raises the stamina change, so an expired unlimited item switches
        // the label back to numbers.
        Singleton<GameMgr>.Instance.savedData.OnChangedStamina();
    }

    public void OnChangedSoftCurrency(long softCurrency, long changedValue)
    {
        labelSoftCurrency.text = GHelper.TryStringFormat("{0}", softCurrency);
        GHelper.BeginUITweener(labelSoftCurrency.gameObject);
    }

    public void OnChangedHardCurrency(long hardCurrency, long changedValue)
    {
        labelHardCurrency.text = GHelper.TryStringFormat("{0}", hardCurrency);
        GHelper.BeginUITweener(labelHardCurrency.gameObject);
    }

    public void UpdateDailyAlarm(bool isView)
    {
        // The flag is stored before refreshing so that later mission-manager events also respect
        // it.
        isViewAlarm = isView;
        
        OnChangedDailyAlarm();
    }

    public void OnChangedDailyAlarm()
    {
        if (false == isViewAlarm)
        {
            HideDailyAlarm();
            return;
        }
        
        // A null or empty string hides the bubble even when alarms are allowed.
        var content = Singleton<GameMgr>.Instance.missionMgr.GetDailyAlarmString();
        if (false == string.IsNullOrEmpty(content))
        {
            ViewDailyAlarm(content);
        }
        else
        {
            HideDailyAlarm();
        }
    }

    void ViewDailyAlarm(string content)
    {
        // Kills any running scale tween, such as a hide in progress, so its OnComplete cannot
        // deactivate the bubble after it is shown.
        goDailyAlarm.transform.DOKill();
        goDailyAlarm.SetActive(true);
        
        // Scale restarts from zero so every show pops in with OutBack over 0.8 seconds.
        goDailyAlarm.transform.localScale = Vector3.zero;
        goDailyAlarm.transform.DOScale(1.0f, 0.8f).SetEase(Ease.OutBack);

        labelDailyAlarm.text = content;
    }

    void HideDailyAlarm()
    {
        // An inactive bubble is left alone, so hiding when it is already hidden does nothing.
        if (goDailyAlarm.activeSelf)
        {
            goDailyAlarm.transform.DOKill();
            
            // The ratio of squared scale lengths shortens the hide for a partly grown bubble: at
            // scale 0.5 on all axes, 0.75 / 3 gives 0.25, so the hide takes 0.125 seconds instead
            // of 0.5.
            float ratio = goDailyAlarm.transform.localScale.sqrMagnitude / Vector3.one.sqrMagnitude;
            
            goDailyAlarm.transform.DOScale(0.0f, 0.5f * ratio).SetEase(Ease.InBack).OnComplete(() =>
            {
                goDailyAlarm.SetActive(false);
            });
        }
    }
}
