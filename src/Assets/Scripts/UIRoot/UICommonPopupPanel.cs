/*
 * Generic popup driven by a table row found by popup ID. The row names the language keys for up to
 * three buttons, and a button with an empty key is hidden. Callers set onOK, onClose, onConfirm
 * and onFinish after Open, because Show clears them and stops any running countdown. Each button
 * hides the panel, clears every callback, then runs its own action and finally onFinish.
 * CoroutineCountDown updates the content once per second and closes through the close path when it
 * reaches zero.
 */
using UnityEngine;
using System;
using System.Collections;

public class UICommonPopupPanel : MonoBehaviour
{
    public UILabel labelTitle;
    public UILabel labelContent;
    public GameObject goBtnOK;
    public UILabel labelBtnOK;
    public GameObject goBtnClose;
    public UILabel labelBtnClose;
    public GameObject goBtnConfirm;
    public UILabel labelBtnConfirm;
    public GameObject goReward;
    public UISprite spriteHardCurrency;
    public UISprite spriteSoftCurrency;
    public UILabel labelRewardQty;

    public Action onOK;
    public Action onClose;
    public Action onConfirm;
    public Action onFinish;

    public bool Open(string popupID)
    {
        return Open(popupID, null);
    }

    /// <summary>
    /// Returns false and shows nothing when the ID has no table row. Otherwise title and content
    /// come from the row's language keys.
    /// </summary>
    public bool Open(string popupID, Func<bool> onReward)
    {
        DataMgr dataMgr = Singleton<GameMgr>.Instance.dataMgr;
        PopupTableData ptd = dataMgr.GetPopupTableData(popupID);
        if (null == ptd)
        {
            return false;
        }

        Show(ptd, dataMgr.GetLang(ptd.titleKey), dataMgr.GetLang(ptd.contentKey), onReward);
        return true;
    }

    /// <summary>
    /// Same lookup, but the caller's title and content text are shown as given.
    /// </summary>
    public bool Open(string popupID, string title, string content)
    {
        PopupTableData ptd = Singleton<GameMgr>.Instance.dataMgr.GetPopupTableData(popupID);
        if (null == ptd)
        {
            return false;
        }

        Show(ptd, title, content, null);
        return true;
    }

    /// <summary>
    /// Fits the onReward slot: shows the icon for the given currency and the amount, and always
    /// returns true, so the reward area is shown.
    /// </summary>
    public bool WhenReward(int qty, GameEnums currency)
    {
        spriteHardCurrency.gameObject.SetActive(GameEnums.eHardCurrency == currency);
        spriteSoftCurrency.gameObject.SetActive(GameEnums.eSoftCurrency == currency);
        labelRewardQty.text = GHelper.TryStringFormat("{0}", qty);
        return true;
    }

    /// <summary>
    /// contentFormat gets the seconds left as {0}. With 3 it shows 3, 2, 1 one second apart, then
    /// closes; with 0 or less it closes at once.
    /// </summary>
    public IEnumerator CoroutineCountDown(int seconds, string contentFormat)
    {
        for (int left = seconds; 0 < left; --left)
        {
            labelContent.text = GHelper.TryStringFormat(contentFormat, left);
            yield return new WaitForSeconds(1f);
        }

        OnClickClose();
    }

    public void OnClickOK()
    {
        Close(onOK);
    }

    public void OnClickClose()
    {
        Close(onClose);
    }

    public void OnClickConfirm()
    {
        Close(onConfirm);
    }

    void Show(PopupTableData ptd, string title, string content, Func<bool> onReward)
    {
        // Clearing here stops callbacks and a countdown from an earlier popup carrying over into
        // this one.
        StopAllCoroutines();
        onOK = null;
        onClose = null;
        onConfirm = null;
        onFinish = null;

        labelTitle.text = title;
        labelContent.text = content;
        SetButton(goBtnOK, labelBtnOK, ptd.btnOKKey);
        SetButton(goBtnClose, labelBtnClose, ptd.btnCloseKey);
        SetButton(goBtnConfirm, labelBtnConfirm, ptd.btnConfirmKey);
        // onReward runs only when given, and its result decides whether the reward area is
        // visible.
        goReward.SetActive(null != onReward && onReward());

        gameObject.SetActive(true);
    }

    static void SetButton(GameObject goBtn, UILabel label, string langKey)
    {
        bool isShown = false == string.IsNullOrEmpty(langKey);
        goBtn.SetActive(isShown);
        if (isShown)
        {
            label.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(langKey);
        }
    }

    /// <summary>
    /// onFinish is saved and all callbacks are cleared before any run, so an action may reopen the
    /// popup and set new callbacks while the saved onFinish still runs.
    /// </summary>
    void Close(Action action)
    {
        Action finish = onFinish;
        onOK = null;
        onClose = null;
        onConfirm = null;
        onFinish = null;

        gameObject.SetActive(false);

        if (null != action)
        {
            action();
        }
        if (null != finish)
        {
            finish();
        }
    }
}
