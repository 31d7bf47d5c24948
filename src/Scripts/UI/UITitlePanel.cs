/*
 * Drives the title screen's startup flow: Ready fades the panel in, then asks the plugin manager
 * for the country code. The reply decides whether the age sprite shows and whether the usage and
 * privacy agreement popups must be confirmed before sign-in. ManualSignIn then either shows the
 * sign-in and offline buttons, when the manual-login flag is saved, or signs in at once through
 * the game signer. A successful sign-in reveals the pulsing touch-to-start button, whose first tap
 * raises onTouchToStart. OnCheckCountryCode is subscribed in OnEnable and removed in OnDisable, so
 * the panel must be enabled when the country check completes for the flow to continue.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UITitlePanel : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler so it is not null when nobody has subscribed; it is raised from
    /// OnClickOffline.
    /// </summary>
    public event System.Action onTouchToStart = () => { };

    public UIPanel myPanel;
    public UIButton btnTouchToStart;
    public UILabel labelTouchToStart;
    public UIProgressBar barDataLoading;
    public UIButton btnSignIn;
    public UIButton btnOffline;
    public UISprite spriteAge;

    /// <summary>
    /// Set by the first OnTouchToStart so later taps are ignored; nothing in this class clears it.
    /// </summary>
    bool isStart = false;

    /// <summary>
    /// Hides the start button, the age sprite and the sign-in/offline pair, so nothing is visible
    /// until the country check and sign-in decide what to show.
    /// </summary>
    void Awake()
    {
        btnTouchToStart.gameObject.SetActive(false);
        spriteAge.gameObject.SetActive(false);
        
        HideSignInAndOffline();
    }

    public void Ready()
    {
        // Alpha is forced to 0 first so the fade starts from invisible even if the panel was
        // already showing.
        myPanel.alpha = 0.0f;
        
        var seq = DOTween.Sequence();
        
        // Fades alpha from 0 to 1 over 0.7 seconds; SetUpdate(false) keeps it on scaled time, so a
        // zero timeScale would stall both the fade and the country check that follows it.
        seq.Append(DOTween.To(delta => myPanel.alpha = delta, 0.0f, 1.0f, 0.7f).SetEase(Ease.InCirc).SetUpdate(false));
        
        // The country check starts only after the fade ends.
        seq.OnComplete(CheckCountryCode);
        
        seq.SetUpdate(false);
    }

    void OnEnable()
    {
        // If the plugin manager does not exist yet at enable time, no handler is added, and
        // OnCheckCountryCode will not run for this enable.
        if (null != Singleton<GameMgr>.Instance.ralrovoPluginMgr)
        {
            Singleton<GameMgr>.Instance.ralrovoPluginMgr.onCompleteToCheckCountryCode += OnCheckCountryCode;
        }
    }

    void OnDisable()
    {
        // Unlike OnEnable, this also null-checks the GameMgr instance before unsubscribing.
        if (null != Singleton<GameMgr>.Instance && null != Singleton<GameMgr>.Instance.ralrovoPluginMgr)
        {
            Singleton<GameMgr>.Instance.ralrovoPluginMgr.onCompleteToCheckCountryCode -= OnCheckCountryCode;
        }
    }
    
    void CheckCountryCode()
    {
        Singleton<GameMgr>.Instance.ralrovoPluginMgr.CheckCountryCode();
    }

    /// <summary>
    /// The code is trimmed and lower-cased before comparing, so " KR " counts as "kr"; any other
    /// code hides the age sprite and skips the agreement dialogs.
    /// </summary>
    void OnCheckCountryCode(string countryCode)
    {
        // Note : 한국만 나이 체크
        if(false == countryCode.Trim().ToLower().Equals("kr")) // "kr"
        {
            spriteAge.gameObject.SetActive(false);
            
            ManualSignIn();
            return;
        }

        spriteAge.gameObject.SetActive(true);
        
        // 로컬 기록으로 인해 다이얼로그를 표시하지 않는 경우
        if(Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagAgreedPerson | SavedFlags.eSavedFlagAgreedUse))
        {
            ManualSignIn();
            return;
        }

        // Otherwise loads the agreement texts and shows whichever dialogs are still unconfirmed.
        StartCoroutine(AgreedTask());
    }

    IEnumerator AgreedTask()
    {
        string strAgreedPersonTitle = string.Empty;
        string strAgreedPersonContent = string.Empty;
        string strAgreedUseTitle = string.Empty;
        string strAgreedUseContent = string.Empty;

        System.Xml.XmlNodeList xnList = null;
        
        // Waits for the XML load to finish; the callback stores the node list so the loop below
        // can read it.
        yield return StartCoroutine(DataMgr.LoadXmlToNodeList(this, "Xml/agreed", "AGREED", thisXnList =>
        {
            xnList = thisXnList;
        }));

        // Each AGREED node overwrites all four strings, so if several nodes exist the last one's
        // texts are used.
        foreach (System.Xml.XmlNode xn in xnList)
        {
            strAgreedPersonTitle = GHelper.XmlInnerTextOrEmpty(xn["AGREED_PERSON_TITLE"]);
            strAgreedPersonContent = GHelper.XmlInnerTextOrEmpty(xn["AGREED_PERSON_CONTENT"]);
            strAgreedUseTitle = GHelper.XmlInnerTextOrEmpty(xn["AGREED_USE_TITLE"]);
            strAgreedUseContent = GHelper.XmlInnerTextOrEmpty(xn["AGREED_USE_CONTENT"]);
        }
        
        // 1. Action 세팅
        var agreedPersonAction = new System.Action(() =>
        {
            // Both actions open the same agreement popup; closing it quits the game, while
            // confirming saves the flag and moves to the next step.
            var uiRootMain4 = GetComponentInParent<UIRootMain4>();
            uiRootMain4.agreedPopup.Open(strAgreedPersonTitle, strAgreedPersonContent);
            uiRootMain4.agreedPopup.onClose += () => GameMgr.OnClickQuit();
            uiRootMain4.agreedPopup.onConfirm += () => {Singleton<GameMgr>.Instance.savedData.IncSavedStatus(SavedFlags.eSavedFlagAgreedPerson) ; ManualSignIn();};
        });
        
        var agreedUseAction = new System.Action(() =>
        {
            var uiRootMain4 = GetComponentInParent<UIRootMain4>();
            uiRootMain4.agreedPopup.Open(strAgreedUseTitle, strAgreedUseContent);
            uiRootMain4.agreedPopup.onClose += () => GameMgr.OnClickQuit();
            // Confirming the usage dialog chains into the privacy dialog, so a new player sees
            // usage first, then privacy, then sign-in.
            uiRootMain4.agreedPopup.onConfirm += () => {Singleton<GameMgr>.Instance.savedData.IncSavedStatus(SavedFlags.eSavedFlagAgreedUse) ; agreedPersonAction();};
        });
        
        // 2. 호출
        if(false == Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagAgreedUse)) // 1. 사용약관 호출
        {
            agreedUseAction();
        }
        else if(false == Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagAgreedPerson)) // 2. 개인정보 호출
        {
            // For example, with only the usage flag saved, the first branch is skipped and only
            // the privacy dialog opens.
            agreedPersonAction();
        }
        else
        {
            ManualSignIn();
        }
    }

    public void ViewTouchToStart()
    {
        btnTouchToStart.gameObject.SetActive(true);
        // SetLoops(-1, Yoyo) pulses the label's alpha from 0 to 1 and back without end, taking one
        // second each way.
        DOTween.To(delta => labelTouchToStart.alpha = delta, 0.0f, 1.0f, 1.0f).SetEase(Ease.OutQuart).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnTouchToStart()
    {
        if (isStart)
        {
            return;
        }

        isStart = true;
        
        // Starting goes through the same path as the offline button, raising onTouchToStart.
        OnClickOffline();
    }

    public void OnClickOffline()
    {
        if (null != onTouchToStart)
        {
            onTouchToStart();
        }
    }

    public void ViewSignInAndOffline()
    {
        btnSignIn.gameObject.SetActive(true);
        btnOffline.gameObject.SetActive(true);
    }

    public void HideSignInAndOffline()
    {
        btnSignIn.gameObject.SetActive(false);
        btnOffline.gameObject.SetActive(false);
    }

    public void ManualSignIn()
    {
        // Players with the manual-login flag choose between signing in and playing offline; all
        // other players are signed in right away.
        if (Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagManualLogin))
        {
            ViewSignInAndOffline();
        }
        else
        {
            OnClickSignIn();
        }
    }

    public void OnClickSignIn()
    {
        var uiRootMain4 = GetComponentInParent<UIRootMain4>();
        
        // The wall panel blocks input while sign-in runs and is unlocked in the callback for both
        // outcomes.
        uiRootMain4.wallPanel.LockWithAnim();
        
        HideSignInAndOffline();
        Singleton<GameMgr>.Instance.gameSigner.SignIn(success =>
        {
            uiRootMain4.wallPanel.UnlockWithAnim();
            
            if (success)
            {
                ViewTouchToStart();
                // Cloud sync is requested only after a successful sign-in.
                Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();
            }
            else
            {
                uiRootMain4.commonPopup.Open("POPUP_TITLE_LOGIN_FAIL");
                // After a failed sign-in, pressing OK on the popup brings back the sign-in and
                // offline buttons, so the player can retry or play offline.
                uiRootMain4.commonPopup.onOK += ViewSignInAndOffline;
            }
        });
    }
}
