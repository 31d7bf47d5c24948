/*
 * Plays a weapon's action sounds on timers: on fire it spawns a shell and schedules the two bolt
 * sounds, and on reload start it schedules magazine-out, magazine-in and the two bolt sounds. Each
 * delay is in seconds from the notification, and a negative delay skips that sound.
 */
using UnityEngine;
using DG.Tweening;
using System;

[Serializable]
public class RngWpnGeneralBox2 : RngWpn
{
    public float dlyLoadBwBolt;
    public float dlyLoadFwBolt;
    public float dlyRemoveMag;
    public float dlyInsertMag;
    public float dlyReloadBwBolt;
    public float dlyReloadFwBolt;

    public override void NtfyFire()
    {
        weaponEFX.MakeShell();

        // DOTween's DelayedCall runs the private handler after the delay; each handler skips its
        // sound when weaponEFX is null.
        if (0f <= dlyLoadBwBolt)
            DOVirtual.DelayedCall(dlyLoadBwBolt, () => EventLoadBwBolt());
        if (0f <= dlyLoadFwBolt)
            DOVirtual.DelayedCall(dlyLoadFwBolt, () => EventLoadFwBolt());
    }

    public override void NtfyReloadBegin()
    {
        if (0f <= dlyRemoveMag)
            DOVirtual.DelayedCall(dlyRemoveMag, () => EventRemoveMag());
        if (0f <= dlyInsertMag)
            DOVirtual.DelayedCall(dlyInsertMag, () => EventInsertMag());
        // The reload bolt delays reuse the same bolt handlers as firing, only with their own
        // timings.
        if (0f <= dlyReloadBwBolt)
            DOVirtual.DelayedCall(dlyReloadBwBolt, () => EventLoadBwBolt());
        if (0f <= dlyReloadFwBolt)
            DOVirtual.DelayedCall(dlyReloadFwBolt, () => EventLoadFwBolt());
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

    private void EventRemoveMag()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundRemoveMag();
    }

    private void EventInsertMag()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundInsertMag();
    }

    private void EventReloadFwBolt()
    {
        if (null != weaponEFX)
            weaponEFX.MakeSoundFwBolt();

    }

}
