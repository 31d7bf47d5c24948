/*
 * Quit confirmation popup. Open clears both callbacks, so callers set them after opening. Either
 * button hides the panel, clears both callbacks and then runs only the matching one.
 */
using UnityEngine;
using System;

public class UIQuitPopupPanel : MonoBehaviour
{
    public Action onClose;
    public Action onConfirm;

    public void Open()
    {
        onClose = null;
        onConfirm = null;
        gameObject.SetActive(true);
    }

    public void OnClickClose()
    {
        Close(onClose);
    }

    public void OnClickConfirm()
    {
        Close(onConfirm);
    }

    void Close(Action action)
    {
        onClose = null;
        onConfirm = null;
        // The panel is hidden and the callbacks cleared before the action runs, so the action can
        // reopen the popup.
        gameObject.SetActive(false);

        if (null != action)
        {
            action();
        }
    }
}
