/*
 * Schedules a revolver's three reload sounds from NtfyReloadBegin; each delay is in seconds after
 * the reload starts and a negative value skips it. Removing the cylinder load also spawns shells.
 */
using UnityEngine;
using DG.Tweening;
using System;


[Serializable]
public class RngWpnRevoler : RngWpn
{
    public float dlyRemoveMag;
    public float dlyInsertShell;
    public float dlyInsertMag;

    public override void NtfyReloadBegin()
    {

        if (0f <= dlyRemoveMag)
            DOVirtual.DelayedCall(dlyRemoveMag, () => EventRemoveMag());
        if (0f <= dlyInsertShell)
            DOVirtual.DelayedCall(dlyInsertShell, () => EventInsertShell());
        if (0f <= dlyInsertMag)
            DOVirtual.DelayedCall(dlyInsertMag, () => EventInsertMag());
    }

    private void EventRemoveMag()
    {
        if (null != weaponEFX)
        {
            weaponEFX.MakeSoundRemoveMag();
            // One shell per chamber, maxMagAmmo in all, whatever number of rounds was fired;
            // maxMagAmmo 6 gives 6 shells.
            for (int i = 0; i < maxMagAmmo; i++)
            {
                weaponEFX.MakeShell();
            }
        }
    }

    private void EventInsertShell()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundLoad();
    }

    private void EventInsertMag()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundInsertMag();
    }


}
