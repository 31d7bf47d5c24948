/*
 * Coroutine that spawns a batch of zombies of one type. It gets the prefab, first loading it from
 * the zombies bundle if it is not cached yet. It then waits wakeUpDelay and makes
 * spawnNumberOfTime attempts spaced spawnTerm apart. Each spawned object comes from the reuse
 * pool, is parented under the zombie root, gets its property data and is handed to onCreated.
 */
using System;
using System.Collections;
using UnityEngine;

public static class GenerateZombie
{
    public static IEnumerator GenZombieByCoroutine(GameEnums type, Vector3 pos, Quaternion rot,
                                                   Func<GameEnums, bool> canGen, Action<ZombiePropertyCache> onCreated,
                                                   int spawnNumberOfTime, float wakeUpDelay, float spawnTerm, Transform pivotTarget)
    {
        GameMgr gameMgr = Singleton<GameMgr>.Instance;
        ZombieProperty zombieProperty = gameMgr.dataMgr.GetZombiePropByType(type);
        GameObject prefabZombie = gameMgr.prefabLoader.GetPrefab(zombieProperty.prefabPath);
        if (null == prefabZombie)
        {
            // Assumes the prefab lives in this bundle; if the load fails, prefabZombie stays null.
            yield return gameMgr.prefabLoader.LoadPrefab("resource_prefab/zombies.unity3d", zombieProperty.prefabPath);
            prefabZombie = gameMgr.prefabLoader.GetPrefab(zombieProperty.prefabPath);
        }

        if (0f < wakeUpDelay)
        {
            yield return new WaitForSeconds(wakeUpDelay);
        }

        for (int i = 0; i < spawnNumberOfTime; ++i)
        {
            // canGen is asked again before each attempt. A refused attempt still takes its slot
            // and its spawnTerm wait.
            if (canGen(type))
            {
                Vector3 spawnPos = pos;
                if (null != pivotTarget)
                {
                    // The pivot shifts only X. For example, pos.x 3 with a pivot at x 10 spawns at
                    // x 13.
                    spawnPos.x += pivotTarget.position.x;
                }

                GameObject goZombie = gameMgr.reuseMgr.Use(prefabZombie, spawnPos, rot);
                goZombie.transform.SetParent(gameMgr.parentMgr.zombieParent);

                ZombiePropertyCache zpc = goZombie.GetComponent<ZombiePropertyCache>();
                zpc.pty = zombieProperty;
                onCreated(zpc);
            }

            // No wait follows the last attempt, so 3 spawns with a 2 s term take 4 s after the
            // wake-up delay.
            if (0f < spawnTerm && i + 1 < spawnNumberOfTime)
            {
                yield return new WaitForSeconds(spawnTerm);
            }
        }
    }
}
