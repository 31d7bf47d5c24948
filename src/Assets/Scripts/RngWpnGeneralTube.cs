/*
 * Tube-fed gun that loads one round per reload cycle. CheckGun counts down the shot interval,
 * starts a reload when the magazine is empty and reserve remains, loads a round each time
 * reloadTime runs out, then holds off firing for reloadAddTime. TryPress only requests a shot
 * through _isPulling, which CheckGun consumes, and pressing with rounds loaded cuts a reload
 * short.
 */
using UnityEngine;
using DG.Tweening;
using System;

[Serializable]
public class RngWpnGeneralTube : RngWpn
{
    public float dlyLoadBwBolt;
    public float dlyLoadFwBolt;
    public float dlyLoadBullet;
    public float dlyReLoadBwBolt;
    public float dlyReLoadFwBolt;

    public override void NtfyFire()
    {
        weaponEFX.MakeShell();

        if (0f <= dlyLoadBwBolt)
            DOVirtual.DelayedCall(dlyLoadBwBolt, () => EventLoadBwBolt());
        if (0f <= dlyLoadFwBolt)
            DOVirtual.DelayedCall(dlyLoadFwBolt, () => EventLoadFwBolt());
    }

    public override void NtfyReloadBegin()
    {
        if (0f <= dlyLoadBullet)
            DOVirtual.DelayedCall(dlyLoadBullet, () => EventLoadBullet());
    }

    public override void NtfyReloadEnd()
    {
        if (0f <= dlyReLoadBwBolt)
            DOVirtual.DelayedCall(dlyReLoadBwBolt, () => EventLoadBwBolt());
        if (0f <= dlyReLoadFwBolt)
            DOVirtual.DelayedCall(dlyReLoadFwBolt, () => EventLoadFwBolt());
    }

    private void EventLoadBwBolt()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundBwBolt();
    }

    private void EventLoadFwBolt()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundFwBolt();
    }

    private void EventLoadBullet()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundLoad();
    }


    /// <summary>
    /// Reloading is refused until the interval after the last shot (repeatTime) has run out.
    /// </summary>
    public override bool TryReload(bool isAutoReload)
    {
        if (0f < repeatTime)
            return false;

        return base.TryReload(isAutoReload);

    }

    public override bool TryPress()
    {
        if (0f < _delaytimeByMelee)
            return false;

        if (0f < mountDelay)
            return true;

        // Pressing mid-reload with at least one round loaded ends the reload early; the
        // post-reload wait still applies.
        if (0 < magRemainAmmo && 0f < reloadTime)
        {
            reloadTime = 0f;
            reloadAddTime = maxReloadAddTime;

            NtfyReloadEnd();
            return true;
        }


        // With an empty magazine only the trigger click plays.
        if (0 >= magRemainAmmo)
        { weaponEFX.MakeSoundTrigger(); return true; }

        _isPulling = true;
        return true;
    }

    protected override void CheckGun()
    {
        if (0f < repeatTime)
        {
            repeatTime -= Time.deltaTime;
            if (0f > repeatTime)
                repeatTime = 0f;
        }

        // The branches exclude each other, so no shot fires in a call that is reloading or in the
        // post-reload wait.
        if (0f >= repeatTime && 0f >= reloadTime && magRemainAmmo == 0 && 0 < remainAmmo)
        {
            ReloadBegin(true);
        }
        else if (0f < reloadTime)
        {
            reloadTime -= Time.deltaTime;
            // Example: maxMagAmmo 6, magazine 4, reserve 10: two cycles load one round each; after
            // the second the magazine is full, so the reload ends and the closing bolt sounds
            // play. Otherwise the timer restarts and NtfyReloadBegin plays the load sound for the
            // next round.
            if (0f >= reloadTime)
            {
                if (0 < remainAmmo && magRemainAmmo < maxMagAmmo)
                    ReloadWithAmt(1);

                if (0 == remainAmmo || magRemainAmmo == maxMagAmmo)
                {
                    reloadTime = 0f;
                    NtfyReloadEnd();
                }
                else
                {
                    reloadTime = maxReloadTime;
                    NtfyReloadBegin();
                }

            }
        }
        else if (0f < reloadAddTime)
        {
            reloadAddTime -= Time.deltaTime;
            if (0f > reloadAddTime)
                reloadAddTime = 0f;
        }
        else if (0 < magRemainAmmo && 0f >= repeatTime && 0f >= _delaytimeByMelee)
        {
            // A pending press fires one shot here and restarts the shot interval.
            if (true == _isPulling)
            {
                Fire();
                repeatTime = maxRepeatTime;
                _isPulling = false;
            }
        }


    }


}
