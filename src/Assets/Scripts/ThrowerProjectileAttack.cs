/*
 * Child trigger that makes the owning projectile explode when GHelper.CollideThrowerProjectile
 * accepts the touched collider.
 */
using System;
using UnityEngine;

[Serializable]
public class ThrowerProjectileAttack : MonoBehaviour {

    public ThrowerProjectile tp;
    private void OnTriggerEnter(Collider c)
    {
        if(GHelper.CollideThrowerProjectile(tp, c))
        {
            tp.Disuse();
        }

    }

};
