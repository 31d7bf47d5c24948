/*
 * Serializable group of one weapon slot's widgets, so an inspector can assign them together.
 */
using UnityEngine;

[System.Serializable]
public class UIWeaponPanelElement
{
    public string slotName;
    public UISprite sprite;
    public UILabel labelName;
    public UILabel labelLevel;
    public UILabel labelLevelNum;
    public UIStickerElement sticker = new UIStickerElement();
}
