/*
 * Box-magazine weapon that plays bolt sounds after each shot and magazine and bolt sounds at the
 * start of each reload, each on a DOTween delayed call. Setting a delay below zero turns that
 * sound off, and each handler checks weaponEFX before using it.
 */
using UnityEngine;
using DG.Tweening;

public class RngWpnGeneralBox1 : RngWpn {

    public float dlyLoadBwBolt;
    public float dlyLoadFwBolt;

    public float dlyRemoveMag;
    public float dlyInsertMag;
    public float dlyReloadFwBolt;

    public override void NtfyFire() {
        weaponEFX.MakeShell();

        if (0f <= dlyLoadBwBolt) {
            DOVirtual.DelayedCall(dlyLoadBwBolt, EventLoadBwBolt);
        }

        if (0f <= dlyLoadFwBolt) {
            DOVirtual.DelayedCall(dlyLoadFwBolt, EventLoadFwBolt);
        }
    }

    public override void NtfyReloadBegin() {    
        if (0f <= dlyRemoveMag) {
            DOVirtual.DelayedCall(dlyRemoveMag, EventRemoveMag);
        }

        if (0f <= dlyInsertMag) {
            DOVirtual.DelayedCall(dlyInsertMag, EventInsertMag);
        }

        if (0f <= dlyReloadFwBolt) {
            DOVirtual.DelayedCall(dlyReloadFwBolt, EventReloadFwBolt);
        }
    }

    void EventLoadBwBolt() {
        if (null != weaponEFX) {
            weaponEFX.MakeSoundBwBolt();
        }
    }

    void EventLoadFwBolt() {
        if (null != weaponEFX) {
            weaponEFX.MakeSoundFwBolt();
        }
    }

    void EventRemoveMag() {
        if (null != weaponEFX) {
            weaponEFX.MakeSoundRemoveMag();
        }
    }

    void EventInsertMag() {
        if (null != weaponEFX) {
            weaponEFX.MakeSoundInsertMag();
        }
    }

    void EventReloadFwBolt() {
        if (null != weaponEFX) {
            weaponEFX.MakeSoundFwBolt();
        }
    }

}
