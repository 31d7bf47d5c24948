/*
 * Spawns zombie waves from marker groups placed under this object. Ready collects child transforms
 * named "Dummies" plus a positive number that hold DummyZombieMark objects, hides the marks, sorts
 * the groups by number and starts CoroutineMainSpawn. After a startSpawnTerm wait it picks the
 * target and starts one group per wave, waveSpawnTerm apart, repeating the last group
 * lastRepeatCount more times; each wave spawns its marks one by one in shuffled order,
 * monsterSpawnTerm apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class DummiesPack {
    public int orderNum;
    public DummyZombieMark[] dummyMarks;
}

// Stage에 소환되는 몬스터 처리, Wave 별로 위치 등을 미리 정해놓고
// Wave가 되면 소환되는 정책
public class SpawnerZombiePivotTarget : MonoBehaviour {
    public Transform target = null;
    public bool isHeroTarget = true;
    public float startSpawnTerm;
    public float waveSpawnTerm;
    public float monsterSpawnTerm;
    public int lastRepeatCount;

    /// <summary>
    /// -1 until the first wave starts; it stays on the last group while that group repeats.
    /// </summary>
    int _dummiesWaveIndex = -1;

    List<DummiesPack> _dummiesList = new List<DummiesPack>();

    // foreach (Transform tr in transform) 구조에서만 씀.
    // Prefabs/Spawners/ZombiePivotTargetsByStage 참조
    public void Ready(StageMgr stageMgr) {
        const string n = "Dummies";
        foreach (Transform tr in this.transform) {
            if (false == tr.name.Contains(n)) {
                continue;
            }

            // Example: "Dummies3" leaves "3" and orderNum 3; "DummiesA" fails to parse and
            // "Dummies0" is not positive, so both are skipped.
            string s = tr.name.Substring(n.Length);
            int orderNum = 0;
            if (false == int.TryParse(s, out orderNum)) {
                continue;
            }
            if (0 >= orderNum) {
                continue;
            }

            DummyZombieMark[] dummyMarks = tr.GetComponentsInChildren<DummyZombieMark>();
            if (0 >= dummyMarks.Length) {
                continue;
            }
            foreach (DummyZombieMark dzm in dummyMarks) {
                // Hidden marks still supply the type, position, rotation and timing that
                // GenerateZombieBy reads.
                dzm.gameObject.SetActive(false);
            }

            DummiesPack dp = new DummiesPack();
            dp.orderNum = orderNum;
            dp.dummyMarks = dummyMarks;
            _dummiesList.Add(dp);
        }

        // Ascending by number, e.g. groups 3, 1, 2 become waves 1, 2, 3; the numbers need not be
        // consecutive.
        _dummiesList.Sort((a, b) => {
            if (a.orderNum < b.orderNum) {
                return -1;
            }
            if (a.orderNum > b.orderNum) {
                return 1;
            }
            return 0;
        });
        StartCoroutine(CoroutineMainSpawn());
    }

    public int dummiesWaveID {
        get {
            // -1 when there are no groups or the index is outside the list, as before the first
            // wave.
            if (0 >= _dummiesList.Count) {
                return -1;
            }
            if (_dummiesList.Count <= _dummiesWaveIndex) {
                return -1;
            }
            if (0 > _dummiesWaveIndex) {
                return -1;
            }
            return this._dummiesList[_dummiesWaveIndex].orderNum;
        }
    }

    IEnumerator CoroutineMainSpawn() {
        // A waveSpawnTerm of zero or less turns spawning off altogether.
        if (0.0F >= this.waveSpawnTerm) {
            yield break;
        }

        yield return StartCoroutine(
            Singleton<GameMgr>.Instance.WaitForHeroLifeTime(this.startSpawnTerm)
        );

        // With isHeroTarget the hero's transform replaces any assigned target, read only after the
        // start wait.
        if (this.isHeroTarget) {
            this.target = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
        }
        if (null == this.target) {
            yield break;
        }

        int curRepeatCount = 0;
        _dummiesWaveIndex = 0;
        while (_dummiesWaveIndex < _dummiesList.Count) {
            // Started without waiting, so a wave still spawning overlaps the next one when its
            // marks take longer than waveSpawnTerm.
            StartCoroutine(CoroutineWaveSpawn(_dummiesWaveIndex));
            yield return StartCoroutine(
                Singleton<GameMgr>.Instance.WaitForHeroLifeTime(this.waveSpawnTerm)
            );

            // Example: 3 groups with lastRepeatCount 2 spawn groups 0, 1, 2, 2, 2, and the loop
            // ends one waveSpawnTerm after the last wave starts.
            if (_dummiesList.Count <= _dummiesWaveIndex + 1) {
                if (lastRepeatCount <= curRepeatCount) {
                    break;
                }
                curRepeatCount++;
            } else {
                _dummiesWaveIndex++;
            }
        }
    }

    IEnumerator CoroutineWaveSpawn(int dummiesIndex) {
        DummiesPack dummiesPack = _dummiesList[dummiesIndex];
        List<int> randomIndexList = new List<int>();
        for (int i = 0; i < dummiesPack.dummyMarks.Length; i++) {
            randomIndexList.Add(i);
        }
        // Swaps each slot i with a slot drawn from MT19937.Range(i, Count), so the list stays a
        // reordering of all indices and each mark spawns once per wave.
        for (int i = 0; i < randomIndexList.Count; i++) {
            int temp = randomIndexList[i];
            int randomIndex = MT19937.Range(i, randomIndexList.Count);
            randomIndexList[i] = randomIndexList[randomIndex];
            randomIndexList[randomIndex] = temp;
        }
        int dummyMarksIndex = 0;
        while (dummyMarksIndex < dummiesPack.dummyMarks.Length) {
            int randomIndex = randomIndexList[dummyMarksIndex];
            DummyZombieMark dzm = dummiesPack.dummyMarks[randomIndex];
            Singleton<GameMgr>.Instance.stageMgr.GenerateZombieBy(
                dzm.zombieEnum,
                dzm.transform.position,
                dzm.transform.rotation,
                dzm.spawnNumberOfTime,
                dzm.wakeUpDelay,
                dzm.spawnTerm,
                this.target
            );
            dummyMarksIndex++;
            // The wait also follows the last mark of the wave.
            yield return StartCoroutine(Singleton<GameMgr>.Instance.WaitForHeroLifeTime(this.monsterSpawnTerm));
        }
    }
}
