/*
 * Runs the power-up screen, which lists items by category and upgrades the selected one. On enable
 * it registers a back action, clears the selection, and a frame later clicks the remembered
 * category button. That click maps the button to an index and the index to an enum range, and
 * UIPowerUpScrollView rebuilds its list, then selects the middle cell through OnClickPowerUpItem.
 * OnClickUpgrade levels the item through saved data, logs the spend, records the upgrade for
 * missions, and refreshes the cell and the text.
 */
using UnityEngine;
using System.Collections;

public class UIPowerUpPanel1 : MonoBehaviour
{
    public UIButton[] btnPowerUpCate;
    public UIPowerUpScrollView powerUpScrollView;
    public UILabel labelDescription;
    public UILabel labelPrice;
    public UISprite spriteHardCurrency;
    public UISprite spriteSoftCurrency;

    /// <summary>
    /// Kept between enables. SelectCateIndex sets it before the screen opens, so that tab is
    /// clicked on the next enable.
    /// </summary>
    private int selectedPowerUpCateIndex;
    private UIPowerUpItem selectedPowerUpItem;
    
    void OnEnable()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        main.uiBottomMenu.MenuDown();
        main.navi.Push(gameObject.GetInstanceID()
                      , null
                      , delegate() { main.goBtnPowerUp.SendMessage("OnClick"); }
                      );
        
        this.selectedPowerUpItem = null;
        this.spriteHardCurrency.enabled = false;
        
        StartCoroutine(this.SelectCateCoroutine());
    }
    
    public IEnumerator SelectCateCoroutine()
    {
        // One frame of delay lets the category buttons finish enabling before they receive the
        // click.
        yield return null;
        if ( null != this.btnPowerUpCate ) {
            if ( 0 < this.btnPowerUpCate.Length ) {
                this.btnPowerUpCate[this.selectedPowerUpCateIndex].gameObject.SendMessage("OnClick");
            }
        }
    }
    
    /// <summary>
    /// Index 0 maps to the drop range and 1 to the boost range. Any other index keeps the drop
    /// range set before the switch.
    /// </summary>
    public static void ConvertToCate(int index, out GameEnums cateBegin, out GameEnums cateEnd)
    {
        cateBegin = GameEnums.eDropBegin;
        cateEnd = GameEnums.eDropEnd;
        switch( index ) {
        case 0:
            cateBegin = GameEnums.eDropBegin;
            cateEnd = GameEnums.eDropEnd;
            break;
        case 1:
            cateBegin = GameEnums.eBoostBegin;
            cateEnd = GameEnums.eBoostEnd;
            break;
        }
    }
    
    public void SelectCateIndex(int index)
    {
        // Out-of-range indices are ignored, leaving the previous tab.
        if ( 0 <= index && index < btnPowerUpCate.Length ) {
            selectedPowerUpCateIndex = index;   
        }
    }
    
    public void OnClickPowerUpCate(UIButton btn)
    {
        // An unrecognized button becomes index 0 through CateBtnToIndex.
        int index = CateBtnToIndex(btn);
        GameEnums cateBegin, cateEnd;
        ConvertToCate(index, out cateBegin, out cateEnd);
        this.selectedPowerUpCateIndex = index;
        this.powerUpScrollView.ViewPowerUpItems(cateBegin, cateEnd);
    }
    
    public int CateBtnToIndex(UIButton btn)
    {
        for ( int i = 0; i < btnPowerUpCate.Length; ++ i ) {
            // Buttons are compared by instance ID. With no match the method returns 0, the first
            // tab.
            if ( btnPowerUpCate[i].GetInstanceID() != btn.GetInstanceID() ) {
                continue;
            }
            return i;
        }
        return 0;
    }
    
    public void OnClickUpgrade()
    {
        // Nothing happens when no item is selected or the item is already at maxItemLv.
        if ( null == this.selectedPowerUpItem ) {
            return;
        }
        ItemData itemData = this.selectedPowerUpItem.itemData;
        GameEnums eAbil = itemData.GetPropertyByRange(GameEnums.eAbilUseItemBegin, GameEnums.eAbilUseItemEnd);
        int lv = Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(eAbil);
        if ( DataMgr.maxItemLv <= lv ) {
            return;
        }
        GameEnums moneyType = GameEnums.eNone;
        // On failure, moneyType reports which currency was short. Only soft currency gets a popup
        // offering the shop.
        if ( Singleton<GameMgr>.Instance.savedData.LevelUpAtAbilUseItem(itemData.id, out moneyType) ) {
            string evCategory = "ItemUpgrade";
            // The drop category is the default for the event name and mission record, and boost
            // items override both.
            GameEnums itemCategory = itemData.GetPropertyByRange(GameEnums.eDropBegin, GameEnums.eDropEnd);
            if ( itemData.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd) ) {
                evCategory = "BoostUpgrade";
                itemCategory = itemData.GetPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd);
            }
            // The logged amount comes from GetLvUpPriceByAbilUseItem, which is read after the
            // level-up.
            Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats", evCategory, itemData.id.ToString(), GHelper.GetLvUpPriceByAbilUseItem(itemData.id));
            // 아이템 업그레이드 횟수를 기록하도록 함.
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutUpgrade(itemCategory);
            // Ready rereads the new level for the cell, and passing true plays the icon tween as
            // feedback.
            this.selectedPowerUpItem.Ready(itemData);
            this.OnClickPowerUpItem(this.selectedPowerUpItem, true);
        }
        else {
            if ( moneyType == GameEnums.eSoftCurrency ) {
                UIRootMain4 main = GetComponentInParent<UIRootMain4>();
                main.commonPopup.Open("POPUP_NEED_BILL");
                main.commonPopup.onConfirm += delegate {
                    main.shopPanel.OpenByCategory(GameEnums.eShopSoftCurrency);
                };
            }
        }
    }
    
    /// <summary>
    /// Stores the selection and fills in the description and price. At maxItemLv or above the price
    /// reads Max, otherwise it shows the upgradePrice of the current level's data.
    /// </summary>
    public void OnClickPowerUpItem(UIPowerUpItem powerUpItem, bool isBeginTween)
    {
        this.selectedPowerUpItem = powerUpItem;
        this.labelDescription.text = UIPowerUpPanel1.FormatPowerUpItemContent(powerUpItem.itemData);
        GameEnums eAbil = powerUpItem.itemData.GetPropertyByRange(GameEnums.eAbilUseItemBegin, GameEnums.eAbilUseItemEnd);
        int lvAtAbilUseItem = Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(eAbil);
        if ( DataMgr.maxItemLv <= lvAtAbilUseItem ) {
            this.labelPrice.text = "Max";
        }
        else {
            ItemLv lvData = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLv>(eAbil, lvAtAbilUseItem);
            this.labelPrice.text = GHelper.TryStringFormat("{0}", lvData.upgradePrice.GetValue());
        }
        
        if ( isBeginTween ) {
            powerUpItem.spriteIcon.gameObject.BeginUITweener();
        }
    }
    
    /// <summary>
    /// Uses the item's localized description as a format string and fills in current- and
    /// next-level values, with rates shown times 100 (a largeRate of 0.25 shows as 25). Returns
    /// empty for null data or when there is no ability property. An ability without a case returns
    /// the text unformatted.
    /// </summary>
    public static string FormatPowerUpItemContent(ItemData itemData)
    {
        if ( null == itemData ) {
            return string.Empty;
        }
        string itemInfo = Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.dk);
        GameEnums absProp = itemData.GetPropertyByRange(GameEnums.eAbilUseItemBegin, GameEnums.eAbilUseItemEnd);
        if ( absProp == GameEnums.eUnkown ) {
            return string.Empty;
        }
        int lvAtAbilUseItem = Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(absProp);
        
        ItemLv curLv = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLv>(absProp, lvAtAbilUseItem);
        // The next level is clamped at maxItemLv, so at the cap both lookups use the same level.
        // For example, if maxItemLv were 10, level 10 reads level 10 twice.
        ItemLv nextLv = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLv>(absProp, lvAtAbilUseItem + 1 > DataMgr.maxItemLv ? lvAtAbilUseItem : lvAtAbilUseItem + 1);
        switch( absProp ) {
        case GameEnums.eAbilUseItemHealth: {
            ItemLvHealth curLvHealth = curLv as ItemLvHealth;
            ItemLvHealth nextLvHealth = nextLv as ItemLvHealth;
            itemInfo = GHelper.TryStringFormat(itemInfo,
                                               curLvHealth.small,
                                               nextLvHealth.small,
                                               curLvHealth.largeRate * 100.0f,
                                               nextLvHealth.largeRate * 100.0f
                                               );
            }
            break;
        case GameEnums.eAbilUseItemDamageUp: {
            ItemLvDamageUp curLvDamageUp = curLv as ItemLvDamageUp;
            ItemLvDamageUp nextLvDamageUp = nextLv as ItemLvDamageUp;
            itemInfo = GHelper.TryStringFormat(itemInfo,
                                               curLvDamageUp.atkRate * 100.0f,
                                               nextLvDamageUp.atkRate * 100.0f,
                                               curLvDamageUp.duration,
                                               nextLvDamageUp.duration
                                               );
            }
            break;
        case GameEnums.eAbilUseItemMagazineRate: {
            ItemLvMagazineRate curMag = curLv as ItemLvMagazineRate;
            ItemLvMagazineRate nextMag = nextLv as ItemLvMagazineRate;
            itemInfo = GHelper.TryStringFormat(itemInfo, curMag.magRate * 100.0f, nextMag.magRate * 100.0f);
            }
            break;
        case GameEnums.eAbilUseItemExHealth: {
            ItemLvExHP curLvExHP = curLv as ItemLvExHP;
            ItemLvExHP nextLvExHP = nextLv as ItemLvExHP;
            itemInfo = GHelper.TryStringFormat(itemInfo, curLvExHP.health, nextLvExHP.health );
            }
            break;
        case GameEnums.eAbilUseItemExMagzine: {
            // This case passes only the current level's rate, so its text takes a single value.
            ItemLvExMagazine magazine = curLv as ItemLvExMagazine;
            itemInfo = GHelper.TryStringFormat(itemInfo, magazine.rate * 100.0f);
            }
            break;
        case GameEnums.eAbilUseItemExGrear: {
            ItemLvGear gear = curLv as ItemLvGear;
            ItemLvGear nextGear = nextLv as ItemLvGear;
            itemInfo = GHelper.TryStringFormat(itemInfo, gear.rate * 100.0f, nextGear.rate * 100.0f);
            }
            break;
        }
        return itemInfo;
    }
    
    /// <summary>
    /// Reformats the description for the current selection when the language changes.
    /// </summary>
    void OnChangedLang()
    {
        if ( null != this.selectedPowerUpItem ) {
            this.labelDescription.text = UIPowerUpPanel1.FormatPowerUpItemContent(this.selectedPowerUpItem.itemData);
        }
    }
    
    public void GoToPowerUpWithBoost()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        // Sets the tab before clicking, so the enable coroutine selects the boost tab.
        this.SelectCateIndex(1);
        main.goBtnPowerUp.SendMessage("OnClick");
    }
    
    public void GoToPowerUpWithDropItem()
    {
        UIRootMain4 main = GetComponentInParent<UIRootMain4>();
        // Same as GoToPowerUpWithBoost, but selects the drop-item tab, index 0.
        this.SelectCateIndex(0);
        main.goBtnPowerUp.SendMessage("OnClick");
    }
}
