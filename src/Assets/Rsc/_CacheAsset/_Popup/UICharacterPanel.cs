/*
 * Shows the character screen. When it is enabled it collapses the bottom menu and registers itself
 * on the navigation stack. It then fills each weapon slot from the saved equipment and writes the
 * hero's level, experience and stat labels. SettingEquipedWeapons is public and static and takes
 * the element array and a counter as arguments. It passes that counter through each sticker
 * animation so the stickers start one after another. OnDisable kills the sticker tweens, and
 * OnChangedLang fills the slots again to refresh the localized names, restarting the counter at
 * zero.
 */
using UnityEngine;
using DG.Tweening;

public class UICharacterPanel : MonoBehaviour
{
    /// <summary>
    /// One element per equipment slot. Each element's slotName string is turned into a slot enum to
    /// look up what is equipped there.
    /// </summary>
    public UIWeaponPanelElement[] weaponElements;
    public UILabel labelLevel;              // 레벨
    public UILabel labelEXP;                // 경험치
    public UIProgressBar barEXP;            // 경험치바
    public UILabel labelHP;
    public UILabel labelCRTRate;
    public UILabel labelReload;
    public UILabel labelKick;
    
    void OnEnable()
    {
        // A UIRootMain4 ancestor is required here. The navigation callback sends OnClick to the
        // character menu button.
        var main4 = GetComponentInParent<UIRootMain4>();
        main4.uiBottomMenu.MenuDown();
        main4.navi.Push(gameObject.GetInstanceID(), null, 
            () =>
            {
                main4.goBtnCharacter.SendMessage("OnClick");
            }
        );
        
        // The counter starts at 0, so the first upgradable slot's sticker starts with no delay.
        SettingEquipedWeapons(weaponElements, 0);
        SettingStatus();
    }

    void OnDisable()
    {
        foreach (var uiWeaponPanelElement in weaponElements)
        {
            uiWeaponPanelElement.sticker.DOKill();
        }
    }
    
    /// <summary>
    /// Returns the counter after DOTweenSticker has increased it once for each upgradable slot. For
    /// example, with two upgradable slots and an input of 0, the delays are 0s and 0.4s and the
    /// method returns 2.
    /// </summary>
    public static int SettingEquipedWeapons(UIWeaponPanelElement[] weaponElements, int thatActionCount)
    {
        var actionCount = thatActionCount;
        
        // Without saved data every slot is left as it was and the counter comes back unchanged.
        if( null == Singleton<GameMgr>.Instance.savedData ) return actionCount;
        for( var index = 0; index < weaponElements.Length; ++index )
        {
            var slotEnum = GameEnumUtil.StringToEnum(weaponElements[index].slotName);
            var itemSK = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(slotEnum);
            // Stays true when the slot is empty or its SK matches no inventory item. Such slots
            // are blanked further down.
            var isClear = true;
            if (false == string.IsNullOrEmpty(itemSK))
            {
                var invItemData = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(itemSK);
                if (null != invItemData)
                {
                    isClear = false;
                    var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(invItemData.itemID);
                    // Simple type with a Free aspect lets MakePixelPerfect size the sprite to its
                    // source. The aspect is then locked to height, so setting the height to 160
                    // scales the width in proportion.
                    weaponElements[index].sprite.type = UIBasicSprite.Type.Simple;
                    weaponElements[index].sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                    weaponElements[index].sprite.spriteName = itemData.img;
                    weaponElements[index].sprite.MakePixelPerfect();
                    weaponElements[index].sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                    weaponElements[index].sprite.height = 160;
                    
                    weaponElements[index].labelName.text = GHelper.TryStringFormat("{0}",
                        Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.nk));
                    
                    weaponElements[index].labelLevel.gameObject.SetActive(true);
                    weaponElements[index].labelLevelNum.text = GHelper.TryStringFormat("{0}", invItemData.level);
                    // The sticker is hidden by default. Only DOTweenSticker further down shows it
                    // again.
                    weaponElements[index].sticker.spriteSticker.gameObject.SetActive(false);

                    var wpnMaxLv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponMaxLv(invItemData.itemID);
                    // A weapon at max level skips the sticker and stays hidden. isClear is already
                    // false, so the slot is not blanked.
                    if( invItemData.level >= wpnMaxLv )
                    {
                        continue;
                    }
                    
                    var wpnLv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(invItemData.itemID, invItemData.level);
                    switch (wpnLv.paymentType)
                    {
                    // Skips the sticker when the upgrade price is more than the balance of the
                    // matching currency. For example, a soft price of 500 against 300 soft
                    // currency skips it. An affordable price, or any other payment type, falls
                    // through to the sticker.
                    case GameEnums.eSoftCurrency when wpnLv.upgradePrice.GetValue() > Singleton<GameMgr>.Instance.savedData.softCurrency:
                    case GameEnums.eHardCurrency when wpnLv.upgradePrice.GetValue() > Singleton<GameMgr>.Instance.savedData.hardCurrency:
                        continue;
                    }
                    
                    // An unfinished earlier sequence is killed before DOTweenSticker replaces the
                    // reference.
                    if( weaponElements[index].sticker.sequence != null && !weaponElements[index].sticker.sequence.IsComplete() ) weaponElements[index].sticker.sequence.Kill();
                    actionCount = weaponElements[index].sticker.DOTweenSticker(actionCount);
                }
            }
            
            if( isClear )
            {
                weaponElements[index].sprite.spriteName = string.Empty;
                weaponElements[index].labelName.text = string.Empty;
                weaponElements[index].labelLevel.gameObject.SetActive(false);
                weaponElements[index].labelLevelNum.text = string.Empty;
                weaponElements[index].sticker.spriteSticker.gameObject.SetActive(false);
            }
        }

        return actionCount;
    }

    /// <summary>
    /// Only dataMgr is checked for null. Experience is shown relative to the current level because
    /// accExpReq is cumulative. For example, with 100 for the previous level, 250 for the current
    /// level and heroEXP 160, the label reads 60/150 and the bar shows 0.4. When there is no entry
    /// for the previous level, the raw values are used.
    /// </summary>
    void SettingStatus()
    {
        if (null == Singleton<GameMgr>.Instance.dataMgr)
        {
            return;
        }
        
        var hero = Singleton<GameMgr>.Instance.dataMgr.GetHeroByID(Singleton<GameMgr>.Instance.savedData.heroID);
        var heroLvBefore =
            Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv - 1);
        var heroLv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv);
        labelLevel.text = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.savedData.heroLv);
        var maxEXP = heroLv.accExpReq;
        var currEXP = Singleton<GameMgr>.Instance.savedData.heroEXP;
        if (null != heroLvBefore)
        {
            currEXP = Singleton<GameMgr>.Instance.savedData.heroEXP - heroLvBefore.accExpReq;
            maxEXP -= heroLvBefore.accExpReq;
        }
        labelEXP.text = GHelper.TryStringFormat("{0}/{1}", currEXP, maxEXP);
        barEXP.value = (float) currEXP / maxEXP;
        
        labelHP.text = GHelper.TryStringFormat("{0}", hero.hp + heroLv.health);
        // critical is scaled by 0.1, so 25 shows as "+2.5%". reloadRate is scaled by 100, so 0.15
        // shows as "+15.0%".
        labelCRTRate.text = GHelper.TryStringFormat("+{0:F1}%", heroLv.critical * 0.1f);
        labelReload.text = GHelper.TryStringFormat("+{0:F1}%", heroLv.reloadRate * 100);

        // Kick is the primary melee weapon's atk plus the level's meleeAtk. The weapon part is 0
        // when nothing is equipped or the item resolves to no WeaponMeleeData.
        WeaponMeleeData meleeData = null;
        var itemSK = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(GameEnums.eSlotMeleePrimary);
        var invItemPrimary = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(itemSK);
        if (null != invItemPrimary)
        {
            meleeData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponMeleeData>(invItemPrimary.itemID);
        }
        labelKick.text = GHelper.TryStringFormat("{0}", (null != meleeData ? meleeData.atk : 0) + heroLv.meleeAtk);
    }

    public void OnChangedLang()
    {
        SettingEquipedWeapons(weaponElements, 0);
    }
}
