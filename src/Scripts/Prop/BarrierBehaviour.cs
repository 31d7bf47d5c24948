/*
 * Ready only forwards to ReadyChild, which each barrier type implements.
 */
using UnityEngine;
using DG.Tweening;

public abstract class BarrierBehaviour : MonoBehaviour {
    public abstract void ReadyChild();

    public void Ready() {
        ReadyChild();
    }
}
