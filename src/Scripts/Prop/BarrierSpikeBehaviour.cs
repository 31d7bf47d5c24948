/*
 * A spike barrier that stays fixed with its attack child active after Ready, and on SetRagdoll
 * switches to physics, hides the attack child and is knocked away from the hit point. Five seconds
 * later it sends OnSignal to its own GameObject; it plays its AudioSource on each Terrain contact.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class BarrierSpikeBehaviour : BarrierBehaviour {
    BarrierAttack _barrierAtk;
    Rigidbody rigid;

    void Awake() {
        _barrierAtk = GetComponentInChildren<BarrierAttack>();
        rigid = this.GetComponent<Rigidbody>();
        _barrierAtk.bsb = this;
    }

    public override void ReadyChild() {
        SetPhysics(false);
        _barrierAtk.gameObject.SetActive(true);
    }

    void SetPhysics(bool flag) {
        rigid.isKinematic = !flag;
        rigid.useGravity = flag;
        _barrierAtk.gameObject.SetActive(!flag);
    }

    public void SetRagdoll(Vector3 position, float factor) {
        // An inactive attack child means the barrier was already knocked over, so a second hit
        // does nothing.
        if (_barrierAtk.gameObject.activeSelf) {
            SetPhysics(true);
            Vector3 vec = (this.transform.position - position).normalized + Vector3.up;
            // Example: mass 2 with factor 1 gives an impulse of 2 × 10 × 1 × 1.75 = 35.
            vec = vec.normalized * rigid.mass * 10.0F * factor * 1.75F;
            rigid.AddForceAtPosition(vec, this.transform.position + Vector3.forward * MT19937.Range(-1.5F, 1.5F), ForceMode.Impulse);
            DOVirtual.DelayedCall(5.0F, () => {
                this.gameObject.SendMessage("OnSignal");
            });
        }
    }

    void OnCollisionEnter(Collision c) {
        if (c.transform.CompareTag("Terrain")) {
            this.GetComponent<AudioSource>().Play();
        }
    }
}
