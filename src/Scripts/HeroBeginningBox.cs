/*
 * Calls OnBeginning on a living zombie with a zs whose MonsterExistence-tagged collider enters
 * this trigger.
 */
using UnityEngine;

public class HeroBeginningBox : MonoBehaviour
{
    void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("MonsterExistence"))
        {
            ZombiePropertyCache zpc = c.transform.parent.GetComponent<ZombiePropertyCache>();
            if (!zpc.health.IsDead() && null != zpc.zs)
                zpc.zs.OnBeginning();
        }
    }
}
