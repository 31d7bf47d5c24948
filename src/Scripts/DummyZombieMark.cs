/*
 * Acts only when placed under a SpawnerZombiePivotDist and given a zombieEnum other than eUnkown.
 * It waits until the hero cache's position is within wakeUpDist on the x axis, then hands its
 * spawn settings to the stage manager.
 */
using UnityEngine;

public class DummyZombieMark : MonoBehaviour
{
    public GameEnums zombieEnum;
    public int spawnNumberOfTime = 1;
    public float wakeUpDelay;
    public float spawnTerm;
    public float wakeUpDist = 20f;

    bool _isDistMark;

    void Start()
    {
        _isDistMark = null != GetComponentInParent<SpawnerZombiePivotDist>();
    }

    void Update()
    {
        if (false == _isDistMark || GameEnums.eUnkown == zombieEnum)
        {
            return;
        }

        HeroPropertyCache hpc = Singleton<GameMgr>.Instance.heroPropertyCache;
        StageMgr stageMgr = Singleton<GameMgr>.Instance.stageMgr;
        if (null == hpc || null == stageMgr || wakeUpDist < Mathf.Abs(hpc.transform.position.x - transform.position.x))
        {
            return;
        }

        // Deactivating first stops Update, so the spawn is requested only once.
        gameObject.SetActive(false);
        stageMgr.GenerateZombieBy(zombieEnum, transform.position, transform.rotation, spawnNumberOfTime, wakeUpDelay, spawnTerm, null);
    }
}
