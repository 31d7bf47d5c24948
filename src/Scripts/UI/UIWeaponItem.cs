/*
 * Shows one weapon entry in a list: Ready stores the product, and UpdateInfo fills in the sprite,
 * name, category, level and the lock or equipped marks from the item table and the player's
 * inventory. A weapon not in the inventory shows a lock until the count of completed missions
 * reaches its star requirement. An owned weapon shows its level against the max level, and when
 * its serial key is in the equipment slot for its type, it shows the equipped mark and raises
 * onEquiped. A tap raises onSelected, and OnChangedLang redraws only the name and category.
 */
using System;
using UnityEngine;

public class UIWeaponItem : MonoBehaviour
{
    /// <summary>
    /// Both events start with empty handlers so they can be raised without null checks.
    /// </summary>
    public event Action<UIWeaponItem, bool> onSelected = (a, b) => { };
    public event Action<UIWeaponItem, bool> onEquiped = (a, b) => { };

    public UISprite spriteWeapon;
    public UILabel labelWeaponName;
    public UILabel labelWeaponCate;
    public UILabel labelLevelText;
    public UILabel labelLevelQty;
    public UISprite spriteLocked;
    public UISprite spriteStar;
    public UILabel labelStarQty;
    public UISprite spriteEquiped;

    public ProductItem productItem
    {
        get;
        private set;
    } = null;
    
    public void Ready(ProductItem thatProductItem)
    {
        productItem = thatProductItem;

        UpdateInfo();
    }
    
    public void UpdateInfo()
    {
        // Without a product, or without matching item data, the entry keeps whatever it showed
        // before.
        if (null == productItem)
        {
            return;
        }
        
        ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(productItem.itemID);
        
        if (null == itemData)
        {
            return;
        }

        // The sprite is first sized to its native pixels with free aspect, then locked to its
        // height, so setting the height to 300 scales the width in proportion; for example, a
        // 600×200 image becomes 900×300.
        spriteWeapon.type = UIBasicSprite.Type.Simple;
        spriteWeapon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        spriteWeapon.spriteName = itemData.img;
        
        spriteWeapon.MakePixelPerfect();
        spriteWeapon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        spriteWeapon.height = 300;
        
        SettingNameAndCate(itemData);
        
        // Not Applicable Weapon
        var findItem = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(productItem.itemID);
        if (null == findItem)
        {
            labelLevelQty.enabled = false;
            labelLevelText.enabled = false;

            // 장착 정보는 없지만 오픈할 때 활성화가 되어 있으면 비활성화 하도록 함
            spriteEquiped.gameObject?.SetActive(false);
            
            var weaponRangeData = itemData as WeaponRangeData;

            int starCount = weaponRangeData.reqStar;
            
            // For example, reqStar 5 with 5 completed missions removes the lock; with 4 the lock
            // stays and the label shows 5.
            if (starCount <= Singleton<GameMgr>.Instance.savedData.CountCompletionMission())
            {
                spriteLocked.gameObject?.SetActive(false);
            }
            else
            {
                spriteLocked.gameObject?.SetActive(true);
                labelStarQty.text = GHelper.TryStringFormat("{0}", starCount);
            }
        }
        // Applicable Weapon
        else
        {
            labelLevelQty.enabled = true;
            labelLevelText.enabled = true;
            spriteLocked.enabled = false;
            
            spriteLocked.gameObject?.SetActive(false);
            spriteEquiped.gameObject?.SetActive(false);
            
            // 해금 리스트에 있으면 무조건 픽스
            int level = 1;
            if (null != findItem)
            {
                level = findItem.level;
            }

            // 레벨 갱신
            var maxLevel = Singleton<GameMgr>.Instance.dataMgr.GetWeaponMaxLv(productItem.itemID);
            // For example, level 3 with a max of 10 shows "3 / 10".
            labelLevelQty.text = GHelper.TryStringFormat("{0} / {1}", level, maxLevel);

            // 몇 번째 해당 슬롯에 들어있는지 찾음
            var equipSerialKey = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(itemData.st);

            // 장착가능한 아이템 중에서 동일한 시리얼키가 존재하면 장착 상태로 판단됨
            if (false == string.IsNullOrEmpty(equipSerialKey) && equipSerialKey == findItem.serialKey)
            {
                // onEquiped fires on every UpdateInfo call that finds this copy in its slot, not
                // only when the equipped state changes.
                spriteEquiped.gameObject?.SetActive(true);
                onEquiped(this, true);
            }
        }
    }

    void OnClick()
    {
        // Selection is reported with false as the second argument.
        onSelected(this, false);
    }

    public void SettingNameAndCate(ItemData itemData)
    {
        // 무기 Name 및 Category
        labelWeaponName.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.nk);
        
        // Gun properties are searched first; only when none is found (eUnkown) is the throwable
        // range tried. The resulting enum name is then used as the language key.
        var weaponCateEnum = itemData.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);

        if (weaponCateEnum == GameEnums.eUnkown)
        {
            weaponCateEnum = itemData.GetPropertyByRange(GameEnums.eThrowBegin, GameEnums.eThrowEnd);
        }
        
        labelWeaponCate.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(weaponCateEnum.ToString());
    }

    /// <summary>
    /// Re-reads the item data by ID rather than caching it, and leaves the lock, level and equipped
    /// marks untouched.
    /// </summary>
    public void OnChangedLang()
    {
        if (null == productItem)
        {
            return;
        }
        
        var findItemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(productItem.itemID);
        if (null != findItemData)
        {
            SettingNameAndCate(findItemData);
        }
    }
}
