using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

[Serializable]
public class UITutorKit
{
    public Transform rootTr;

    public UIWidget spriteArrow;

    public UIWidget spriteFire;
    public UIWidget spriteKick;
    public UIWidget spriteReload;
    public UIWidget spriteSwap;
    public UIWidget spriteThrow;

    public Transform rightPoint;
    public Transform firePoint;
    public Transform kickPoint;
    public Transform reloadPoint;
    public Transform throwPoint;
    public Transform swapPoint;
}

public class UIRootPlay5 : MonoBehaviour
{
    public UIPlayPanel1 playPanel;
    public UIReloadBar reloadBar;
    public UIIndicationWidget indicationWidget;

    public UIPlayerHPBar playerHPBar;
    public UIWeaponWidget weaponWidget;
    public UICurrencyWidget currencyWidget;
    public UIEFFWidget effWidget;
    public UIBoostScrollViewInPlay boostScrollViewInPlay;

    public UIZombieUIs zombieUIs;

    public UIDebugInfo debugInfo;

    public UIPausePanel1 pausePanel;
    public UIReviveOrRetryPanel reviveOrRetryPanel;
    public UIStageFailurePanel stageFailurePanel;

    public UITutorKit tutorKit;

    HeroPropertyCache hpc;

#if UNITY_TVOS 
    public UITvInvoker tvInvoker;
#endif


    void OnEnable()
    {
#if UNITY_TVOS
        tvInvoker.gameObject.SetActive(true);
        tvInvoker.Ready(hpc);
#endif
        StartCoroutine(CheckRoutine());
    }

    public void Ready()
    {
        StartCoroutine(BindingGameEvents());
    }

    public IEnumerator BindingGameEvents()
    {
        while (null == Singleton<GameMgr>.Instance.heroPropertyCache)
        {
            yield return null;
        }

        while (null == Singleton<GameMgr>.Instance.stageMgr)
        {
            yield return null;
        }

        while (null == Singleton<GameMgr>.Instance.resultMgr)
        {
            yield return null;
        }

        yield return null;

        yield return StartCoroutine(GHelper.ChangeLanguage(transform));

        StageMgr stageMgr = Singleton<GameMgr>.Instance.stageMgr;
        ResultMgr resultMgr = Singleton<GameMgr>.Instance.resultMgr;

        hpc = Singleton<GameMgr>.Instance.heroPropertyCache;
        hpc.onDie += OnHeroDie;
        debugInfo.BindDebugInfo( hpc );
        reviveOrRetryPanel.Ready(hpc);

        boostScrollViewInPlay.Ready(hpc);

        reloadBar.trPivot = hpc.boneHeadTr;

        // ammo
        weaponWidget.hpc = hpc;

        hpc.holster.onCreatedWeapon += OnCreatedWeapon;
        hpc.holster.onReload += reloadBar.OnReload;

        hpc.holster.onSwap += weaponWidget.OnSwap;
        hpc.holster.onSwap += reloadBar.OnSwap;
        for (int i = 0; i < hpc.holster.cases.Length; i++)
        {
            HolsterCase holsterCase = hpc.holster.cases[i];
            OnCreatedWeapon(holsterCase.left);
            OnCreatedWeapon(holsterCase.right);
        }
        hpc.holster.OnSwap();

        // hp
        hpc.health.onChanged += playerHPBar.OnChangedPlayerHP;
        hpc.health.onChanged += effWidget.OnChangedPlayerHP;
        hpc.health.OnChanged(0);

        stageMgr.onWakeUpZombie += zombieUIs.OnWakeUpZombie;
        foreach ( ZombiePropertyCache zpc in stageMgr.activeZombies )
        {
            zombieUIs.OnWakeUpZombie( zpc );
        }

        // wave
        indicationWidget.Bind(stageMgr, hpc, 5);
        stageMgr.onStageFailure += () =>
        {
            if ( null != Singleton<GameMgr>.Instance.heroPropertyCache
                && false == Singleton<GameMgr>.Instance.heroPropertyCache.health.IsDead() )
            {
                Singleton<GameMgr>.Instance.heroPropertyCache.heroBuff.ApplyBuff( BuffFactory.Create( HeroBuffTypes.eInvincibleForEnding ) );
            }
        
            Singleton<GameMgr>.Instance.adMgr.PreLoadForInterstitial();

            SceneLoader.TweenSlowMotion(0.25f, 1f, 3f);
            DOVirtual.DelayedCall( 3f, () => 
            {
                indicationWidget.labelStageResult.text = string.Empty;
                stageFailurePanel.Open();
            }, true );
        };

        resultMgr.onChangedCurrency += currencyWidget.OnChangedCurrency;

#if UNITY_STANDALONE || UNITY_ANDROID || UNITY_IOS
        playPanel.triggerSwap.onPress.Add(new EventDelegate(hpc.beh.OnKeyDownSwap));
        playPanel.triggerSwap.onRelease.Add(new EventDelegate(hpc.beh.OnKeyUpSwap));
        playPanel.triggerSwap2.onPress.Add(new EventDelegate(hpc.beh.OnKeyDownSwap));
        playPanel.triggerSwap2.onRelease.Add(new EventDelegate(hpc.beh.OnKeyUpSwap));
        if ( false == hpc.holster.IsEquipped( GameEnums.eSlotRangePrimary ) )
        {
            playPanel.triggerSwap.gameObject.SetActive( false );
            playPanel.triggerSwap2.gameObject.SetActive( false );
        }
#else
        playPanel.triggerSwap.gameObject.SetActive( false );
        playPanel.triggerSwap2.gameObject.SetActive( false );
#endif

        playPanel.triggerLeft.onPress.Add(new EventDelegate(hpc.beh.OnTouchDownLeft));
        playPanel.triggerLeft.onRelease.Add(new EventDelegate(hpc.beh.OnTouchUpLeft));
        playPanel.triggerLeft.onDragOver.Add(new EventDelegate(hpc.beh.OnTouchDownLeft));		// 조이스틱일 경우 필요함.
        playPanel.triggerLeft.onDragOut.Add(new EventDelegate(hpc.beh.OnTouchUpLeft));

        playPanel.triggerRight.onPress.Add(new EventDelegate(hpc.beh.OnTouchDownRight));
        playPanel.triggerRight.onRelease.Add(new EventDelegate(hpc.beh.OnTouchUpRight));
        playPanel.triggerRight.onDragOver.Add(new EventDelegate(hpc.beh.OnTouchDownRight));
        playPanel.triggerRight.onDragOut.Add(new EventDelegate(hpc.beh.OnTouchUpRight));

        playPanel.triggerKick.onPress.Add(new EventDelegate(hpc.beh.OnKeyDownKick));
        playPanel.triggerKick.onRelease.Add(new EventDelegate(hpc.beh.OnKeyUpKick));

        playPanel.triggerReload.onPress.Add(new EventDelegate(hpc.beh.OnKeyDownReload));
        playPanel.triggerReload.onRelease.Add(new EventDelegate(hpc.beh.OnKeyUpReload));

        playPanel.triggerFire.onPress.Add(new EventDelegate(hpc.beh.OnKeyDownShot));
        playPanel.triggerFire.onRelease.Add(new EventDelegate(hpc.beh.OnKeyUpShot));

        playPanel.btnPause.onClick.Add( new EventDelegate( OnClickPause) );

        playPanel.grenadeElement.Ready( hpc );
        playerHPBar.Ready( hpc );
    }

    public void OnCreatedWeapon(RngWpn rngWpn)
    {
        if (null != rngWpn)
        {
            rngWpn.onChangedAmmo += weaponWidget.OnChangedAmmo;
        }
    }

    public void OnClickPause()
    {
        if ( null != hpc && false == hpc.health.IsDead() && null != pausePanel)
        {
            if ( false == pausePanel.gameObject.activeSelf )
            {
                pausePanel.OpenPausePanel();
            }
        }
    }

    public void OnHeroDie( HeroPropertyCache hpc )
    {
        DOVirtual.DelayedCall( 5f, () => 
        {
            indicationWidget.labelStageResult.text = string.Empty;
            if ( 0 < Singleton<GameMgr>.Instance.resultMgr.remainRevivalCount )
            {
                reviveOrRetryPanel.Open();
            }
            else
            {
                stageFailurePanel.Open();
            }
#if UNITY_TVOS
                tvInvoker.Clear();
#endif
        }, true );
    }

    IEnumerator CheckRoutine()
    {
        while( true )
        {
            yield return null;

            if ( Singleton<GameMgr>.isQuitting )
            {
                continue;
            }
            else if ( SceneLoader.isLoading )
            {
                continue;
            }
            else if ( null != Singleton<GameMgr>.Instance.stageMgr && StageState.ePlay != Singleton<GameMgr>.Instance.stageMgr.state )
            {
                continue;
            }
            else if ( null == hpc || null == hpc.health || hpc.health.IsDead() )
            {
                continue;
            }
            else if ( Input.GetKeyDown( KeyCode.Escape ) )
            {
                if ( false == pausePanel.gameObject.activeSelf && false == stageFailurePanel.gameObject.activeSelf )
                {
                    pausePanel.OpenPausePanel();
                }
                else if ( pausePanel.gameObject.activeSelf && false == pausePanel.IsClosing() )
                {
                    pausePanel.OnClickResume();
                }
                else if ( stageFailurePanel.gameObject.activeSelf )
                {
                    stageFailurePanel.OnClickRetire();
                }
            }
        }
    }

    void OnApplicationPause( bool pause )
    {
        if ( pause )
        {
            OnClickPause();
        }
    }

    public void OnBtnAutoPlay( UIToggle thatToggle )
    {
        if ( null != Singleton<GameMgr>.Instance.heroPropertyCache )
        {
            if ( thatToggle.value )
            {
                Singleton<GameMgr>.Instance.heroPropertyCache.autoPlay.StartAutoPlay();
            }
            else
            {
                Singleton<GameMgr>.Instance.heroPropertyCache.autoPlay.StopAutoPlay();
            }
        }
    }
}
