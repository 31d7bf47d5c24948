/*
 * Serializable bundle of sprite, label and sticker references used to display one recommended
 * weapon entry.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UIRecommendWeaponElement
{
    public UISprite spriteWeapon;
    public UILabel labelWeapon;
    public UISprite spriteLocked;
    public UILabel labelStar;
    public UILabel labelLv;
    
    public UIStickerElement stickerPurchasable;
    public UIStickerElement stickerEquippable;
}
