/*
 * The panel shown when the hero dies while revivals remain. It offers a revive (free first,
 * otherwise by purchase), a retire or a retry. Ready must run first; it stores the hero cache and
 * hides the panel and its purchase wall. OnEnable locks the wall panel, shows the revive price and
 * an ad banner, and subscribes to billing consume results. OnDisable undoes each of these. A
 * purchase flows from OnClickRevive to the biller and back through BillingEventConsume.
 */
using UnityEngine;

public class UIReviveOrRetryPanel : MonoBehaviour {

    HeroPropertyCache hpc;
    public UIPlayWallPanel wallPanel;
    public GameObject goConsumeWall;
    public UILabel labelHardCurrency;
    public UILabel labelRevivalCount;
    public GameObject goRetryBtn;
    public UILabel labelRetryStaminaAmt;
    public UILabel labelRetryCount;

    public void Ready( HeroPropertyCache thatHpc )
    {
        hpc = thatHpc;
        this.gameObject.SetActive( false );
        goConsumeWall.SetActive( false );
    }

    public void OnEnable()
    {
        wallPanel.LockPanel();

        int revivalCost = Singleton<GameMgr>.Instance.resultMgr.GetRevivalPrice();

        // The price is shown negated, so a cost of 50 reads "-50".
        labelHardCurrency.text = GHelper.TryStringFormat( "{0}", -revivalCost );

        Singleton<GameMgr>.Instance.adMgr.ShowBottomBanner();
        Singleton<GameMgr>.Instance.biller.onComsumeResultEvent += BillingEventConsume;
    }

    public void OnDisable()
    {
        // The manager and its members are null-checked before each unsubscribe, so disabling does
        // not throw if they are missing.
        if (null != Singleton<GameMgr>.Instance)
        {
            if (null != Singleton<GameMgr>.Instance.adMgr)
            {
                Singleton<GameMgr>.Instance.adMgr.HideBottomBanner();
            }

            if (null != Singleton<GameMgr>.Instance.biller)
            {
                Singleton<GameMgr>.Instance.biller.onComsumeResultEvent -= BillingEventConsume;
            }
        }
        wallPanel.UnlockPanel();
    }

    public void Open()
    {
        this.gameObject.SetActive( true );

        UIPausePanel1.SetRetryStaminaLabel(goRetryBtn, labelRetryStaminaAmt, labelRetryCount);
        labelRevivalCount.text = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.resultMgr.remainRevivalCount);
    }

    public void BillingEventConsume(bool success, OnePF.Purchase purchase)
    {
        // After a consumed purchase the revive is tried again. The panel closes only if that
        // revive succeeds, while the wall always hides.
        if ( success && Singleton<GameMgr>.Instance.resultMgr.TryReviveHero() )
        {
            this.gameObject.SetActive( false );
        }
        goConsumeWall.SetActive( false );
    }

	public void OnClickRevive()
    {
        // A revive is attempted first. Only if it fails is the shop item bought.
        if ( Singleton<GameMgr>.Instance.resultMgr.TryReviveHero() )
        {
            this.gameObject.SetActive( false );
        }
        else
        {
            ProductItem pItem = Singleton<GameMgr>.Instance.dataMgr.FindProductItemByShopID( 201 );
            if ( null != pItem && null != pItem.skuData )
            {
                // The wall blocks input until BillingEventConsume hides it.
                goConsumeWall.SetActive( true );
                Singleton<GameMgr>.Instance.biller.PurchaseProduct( pItem.skuData.sku );
            }
        }
    }

    public void OnClickRetire()
    {
        this.gameObject.SetActive( false );

        Singleton<GameMgr>.Instance.resultMgr.GoToResult( true, false );
    }

    public void OnClickRetry()
    {
        // If the retry is refused, the panel stays open.
        if ( Singleton<GameMgr>.Instance.resultMgr.TryRetry(Singleton<GameMgr>.Instance.stageMgr.pty) )
        {
            this.gameObject.SetActive( false );
        }
    }
}
