/*
 * Holds serializable groups of UI references for a weapon's stat bars, its upgrade frame and its
 * buy frame, so they can be filled in the inspector as nested fields; none of the three classes
 * has any behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponStatusForUI
{
    public UIProgressBar barROF;
    public UIProgressBar barMagazineSize;
    public UIProgressBar barKnockBack;
    public UIProgressBar barCTR;
    public UIProgressBar barPenetrationRate;

    public UILabel labelDamage;
    public UILabel labelDamageTween;
    public UIProgressBar barRange;
}

[Serializable]
public class UIWeaponUpgradeFrame
{
    public GameObject goRoot;
    
    public UISprite spriteHardCurrency;
    public UISprite spriteSoftCurrency;
    public UILabel labelPrice;

    public UILabel labelEquip;
    public UILabel labelEquiped;
}

[Serializable]
public class UIWeaponBuyFrame
{
    public GameObject goRoot;
    
    public UISprite spriteHardCurrency;
    public UISprite spriteSoftCurrency;
    public UILabel labelPrice;
}
