/*
 * Drives the two weapon slots on the HUD. Slot 0 shows the weapon in hand and slot 1 shows the
 * weapon in the other holster case. On each swap, OnSwap redraws both slots. Each slot stores its
 * weapon's instance ID, so OnChangedAmmo can route ammo counts to the matching slot. hpc must be
 * set before the first swap.
 */
using UnityEngine;

using System;

[Serializable]
public class WeaponHUD
{
    public GameObject goRoot;
    public UISprite spriteIcon;
    public UILabel labelAmmoInWeapon;
    public UILabel labelAmmoInMag;
    /// <summary>
    /// Base icon height; the icon is drawn at 1.5 times this value.
    /// </summary>
    public int height;
    /// <summary>
    /// Instance ID of the weapon this slot shows; OnChangedAmmo matches against it.
    /// </summary>
    [HideInInspector]
    public int instanceID;
}

public class UIWeaponWidget : MonoBehaviour
{
    public WeaponHUD[] weaponHUDs;
    public HeroPropertyCache hpc;
    // curr
    // next
    public void OnSwap(Holster holster, HolsterCase[] holsterCases)
    {
        ResetWeaponHUD(weaponHUDs[0], holster.curRngWpn);

        // This assumes two cases: place index 0 gives 1, and 1 gives 0.
        int otherIndex = (hpc.holster.placeIndex + 1) % 2;
        // The right-hand weapon is preferred; the left-hand one is used when the right is empty.
        ResetWeaponHUD(weaponHUDs[1], null != holsterCases[otherIndex].right ? holsterCases[otherIndex].right : holsterCases[otherIndex].left);
    }

    private void ResetWeaponHUD( WeaponHUD weaponHUD, RngWpn rngWpn )
    {
        if ( null != rngWpn )
        {
            weaponHUD.goRoot.SetActive(true);
            weaponHUD.spriteIcon.type = UIBasicSprite.Type.Simple;
            // With a free aspect, MakePixelPerfect sets the sprite's native size. Switching to
            // height-based aspect then makes the width follow the new height; for example, a
            // height of 40 gives 60.
            weaponHUD.spriteIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            weaponHUD.spriteIcon.spriteName = rngWpn.weaponData.img;
            weaponHUD.spriteIcon.MakePixelPerfect();
            weaponHUD.spriteIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            weaponHUD.spriteIcon.height = Mathf.RoundToInt(weaponHUD.height * 1.5f);
            weaponHUD.instanceID = rngWpn.GetInstanceID();

            // This runs after instanceID is set, so the ammo event it raises finds this slot and
            // fills its labels at once.
            rngWpn.OnChangedAmmo();
        }
        else
        {
            weaponHUD.goRoot.SetActive( false );
        }
    }

    public void OnChangedAmmo(RngWpn rngWpn, int curRemainAmmo, int totalRemainAmmo)
    {
        int instanceID = rngWpn.GetInstanceID();
        // Every slot is checked. A weapon that no slot shows updates nothing.
        for ( int i = 0; i < weaponHUDs.Length; ++i )
        {
            if ( instanceID == weaponHUDs[ i ].instanceID )
            {
                weaponHUDs[ i ].labelAmmoInMag.text = GHelper.TryStringFormat("{0}", curRemainAmmo);
                weaponHUDs[ i ].labelAmmoInWeapon.text = GHelper.TryStringFormat("{0}", totalRemainAmmo);
            }
        }
    }
}
