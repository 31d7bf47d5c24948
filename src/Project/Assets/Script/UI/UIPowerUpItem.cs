/*
 * Represents one upgradeable item cell. Ready stores the item data and fills in the icon, the
 * name, the current and maximum levels, and, for boost items, the owned quantity. A click raises
 * onClickPowerUpItem with false, which selects the item without the icon tween.
 */
using UnityEngine;
using System;

public class UIPowerUpItem : MonoBehaviour
{
    public GameObject goItemQtyFrame;
    public UILabel labelItemQty;
    public UISprite spriteIcon;
    public UILabel labelName;
    public UILabel labelCurLevel;
    public UILabel labelMaxLevel;

    public ItemData itemData { get; private set; }
    
    /// <summary>
    /// Starts as an empty delegate, so raising the event works without subscribers.
    /// </summary>
    public event Action<UIPowerUpItem,bool> onClickPowerUpItem = delegate {};

    public void Ready(ItemData thatItemData)
    {
        this.itemData = thatItemData;

        // The icon is first made pixel-perfect with a free aspect so it takes the sprite's native
        // proportions. It is then locked to a height-based aspect and set to 260 high, so its
        // width follows that ratio.
        this.spriteIcon.type = UIBasicSprite.Type.Simple;
        this.spriteIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        this.spriteIcon.spriteName = itemData.img;
        this.spriteIcon.MakePixelPerfect();
        this.spriteIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        this.spriteIcon.height = 260;
        GameEnums eAbil = itemData.GetPropertyByRange(GameEnums.eAbilUseItemBegin, GameEnums.eAbilUseItemEnd);
        // The level shown is the saved level of the item's ability property, not of the item ID.
        int lvAtAbilUseItem = Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(eAbil);

        this.OnChangedLang();
        this.labelCurLevel.text = GHelper.TryStringFormat("{0}", lvAtAbilUseItem);
        this.labelMaxLevel.text = GHelper.TryStringFormat("{0}", DataMgr.maxItemLv);

        if ( itemData.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd) ) {
            this.goItemQtyFrame.SetActive(true);
            IReadOnlyInvItem invItem = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(itemData.id);
            // 소지 갯수를 반드시 가지고 있는다. 없는 경우 0
            this.labelItemQty.text = GHelper.TryStringFormat("{0}", invItem != null ? invItem.number : 0);
        }
        else {
            this.goItemQtyFrame.SetActive(false);
        }
    }

    public void OnChangedLang()
    {
        this.labelName.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.nk);
    }
    
    public void OnClick()
    {
        if ( null != onClickPowerUpItem ) {
            onClickPowerUpItem(this, false);
        }
    }
}
