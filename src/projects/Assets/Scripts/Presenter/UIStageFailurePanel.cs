/*
 * The stage-failure panel. While it is active it freezes game time, locks the wall panel and shows
 * a bottom banner. Disabling it restores normal time and undoes both. Retire hides the panel and
 * hands control to ScreenDirector. Retry closes the panel only when the result manager accepts it.
 */
using UnityEngine;

public class UIStageFailurePanel : MonoBehaviour
{
    public UIPlayWallPanel wallPanel;
    public GameObject goRetryBtn;
    public UILabel labelRetryStaminaAmt;
    public UILabel labelRetryCount;

    public void OnEnable()
    {
        // At a time scale of 0, only updates that run on unscaled time keep animating.
        Time.timeScale = 0f;
        wallPanel.LockPanel();

        Singleton<GameMgr>.Instance.adMgr.ShowBottomBanner();
    }

    public void OnDisable()
    {
        Time.timeScale = 1f;

        Singleton<GameMgr>.Instance.adMgr.HideBottomBanner();
        wallPanel.UnlockPanel();
    }

    public void Open()
    {
        this.gameObject.SetActive( true );
        UIPausePanel1.SetRetryStaminaLabel(goRetryBtn, labelRetryStaminaAmt, labelRetryCount);
    }

    public void OnClickRetire()
    {
        this.gameObject.SetActive(false);

        ScreenDirector.WhenFailureStage();
    }

    public void OnClickRetry()
    {
        if ( Singleton<GameMgr>.Instance.resultMgr.TryRetry(Singleton<GameMgr>.Instance.stageMgr.pty) )
        {
            this.gameObject.SetActive( false );
        }
    }
}
