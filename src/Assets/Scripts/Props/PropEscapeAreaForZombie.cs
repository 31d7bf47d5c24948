/*
 * Reports a collider tagged MonsterExistence entering this trigger to the stage manager, passing
 * the ZombiePropertyCache from that collider or its parents.
 */
using UnityEngine;

public class PropEscapeAreaForZombie : MonoBehaviour
{
	void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag ("MonsterExistence")) {
			ArgsZombieEnterEscapeArea args = new ArgsZombieEnterEscapeArea();
			args.zpc = c.GetComponentInParent<ZombiePropertyCache>();
			Singleton<GameMgr>.Instance.stageMgr.Poll (args);
		}
	}
}
