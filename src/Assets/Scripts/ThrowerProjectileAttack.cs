using System;
using UnityEngine;

[Serializable]
public class ThrowerProjectileAttack : MonoBehaviour {

    public ThrowerProjectile tp;
    private void OnTriggerEnter(Collider c)
    {
        if(GHelper.ColliderThrowerProjectile(tp, c))
        {
            tp.Disuse();
        }

    }

};
