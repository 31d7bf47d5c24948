/*
 * Runs one stage: Ready installs a clear-condition strategy chosen from the stage's clear type,
 * prepares the target spawner, counts non-robber spawn marks and pre-fills the reuse pool with
 * zombie instances. Zombies made through GenerateZombieBy are wired to OnWakeUpZombie and
 * OnDieZombie. These keep activeZombies current, send kill events to the strategy through Poll,
 * and roll item and money drops that are tracked in activePropItems. Each strategy turns
 * StageClearArg events and its own coroutines, which run on the StageMgr, into a StageState. A
 * 0.3-second loop started in OnEnable reads that state and fires the success or failure event
 * once.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using UnityEngine;

public class StageMgr : MonoBehaviour
{
    /// <summary>
    /// Optional child spawners found in Awake; either may be null, and Ready and
    /// CountZombieWithoutRobber check for that.
    /// </summary>
    SpawnerZombiePivotDist _spawnerZombiePivotDist;
    SpawnerZombiePivotTarget _spawnerZombiePivotTarget;
    
    public Transform transformHero;
    public StageProperty pty { get; private set; }
    public StageClear strategy { get; private set; }
    /// <summary>
    /// Falls back to ePlay while no strategy is installed, so CheckResult raises nothing before
    /// Ready.
    /// </summary>
    public StageState state { get { return (strategy == null) ? StageState.ePlay : strategy.state; } }
    public SpawnerZombiePivotTarget spawnerZombiePivotTarget { get { return _spawnerZombiePivotTarget; } }

    /// <summary>
    /// Filled by OnWakeUpZombie and emptied by OnDieZombie; StageClearChase scans it to find its
    /// target zombie.
    /// </summary>
    public List<ZombiePropertyCache> activeZombies = new List<ZombiePropertyCache>();
    /// <summary>
    /// Each drop added here is removed by OnInactivePropItem when its onInactive event fires.
    /// </summary>
    public List<PropItem> activePropItems = new List<PropItem>();
    public event Action<ZombiePropertyCache> onWakeUpZombie = delegate { };

    public event Action onStageSuccess = delegate { };
    public event Action onStageFailure = delegate { };


    /// <summary>
    /// Sum of spawnNumberOfTime over all non-robber marks, set in Ready; OnDieZombie divides the
    /// stage money by a share of it.
    /// </summary>
    int zombieCountWithoutRobber;//except for robber

    #region 조건이 바뀌었을 때
    public event Action<string> onChangedClearCondition = delegate { };
    public event Action<string> onChangedClearProgress = delegate { };
    /// <summary>
    /// Pushes the strategy's current condition text to listeners and does nothing before a strategy
    /// exists; strategies call this when their text changes.
    /// </summary>
    public void OnChangedClearCondition()
    {
        if (strategy != null && onChangedClearCondition != null)
            onChangedClearCondition(strategy.GetStageClearCondition());
    }
    /// <summary>
    /// Progress counterpart, called by strategies whenever a live counter such as distance or
    /// remaining time changes.
    /// </summary>
    public void OnChangedClearProgress()
    {
        if (strategy != null && onChangedClearCondition != null)
            onChangedClearProgress(strategy.GetStageClearProgress());
    }
    #endregion

    #region 좀비 정보 캐싱, 무기 아이템 리스트
    //스테이지 시작시에 Use, Disuse를 반복해서 Reuse 매니저에 좀비 인스턴스 주입 
    void Awake()
    {
        // Null if the stage has no child named HeroPos.
        transformHero = transform.Find("HeroPos");
        _spawnerZombiePivotDist = GetComponentInChildren<SpawnerZombiePivotDist>();
        _spawnerZombiePivotTarget = GetComponentInChildren<SpawnerZombiePivotTarget>();
    }
    IEnumerator CacheZombies()
    {
        // Passing true includes inactive marks, so hidden spawn marks are counted too.
        var zombieMarks = GetComponentsInChildren<DummyZombieMark>(true); //all
        Array.Sort(zombieMarks, (a, b) =>     {
            if (a.transform.position.x < b.transform.position.x)
                return -1;
            else if (a.transform.position.x > b.transform.position.x)
                return +1;
            else return 0;
        });
        //버퍼에 넣어야하는 좀비량을 구하려면 ?        
        var counterPerMeter = new Dictionary<int, Dictionary<GameEnums, int>>();
        // Groups marks into 30-unit sections along x and sums spawnNumberOfTime per zombie type
        // within each section; marks of type eUnkown are skipped.
        foreach (var zombieMark in zombieMarks)
        {
            if (zombieMark.zombieEnum == GameEnums.eUnkown) continue;

            Vector3 zombiePosition = zombieMark.transform.position;
            // Example: x = 44 gives 1.47 and section 1; x = 46 gives 1.53 and section 2.
            int meterSection = Mathf.RoundToInt(zombiePosition.x / 30f);
            
            //섹션별 좀비 인스턴스 개수 하나
            if (counterPerMeter.ContainsKey(meterSection) == false)
                counterPerMeter.Add(meterSection, new Dictionary<GameEnums, int>());

            var zombieCounter = counterPerMeter[meterSection];
            if (zombieCounter.ContainsKey(zombieMark.zombieEnum) == false)
                zombieCounter.Add(zombieMark.zombieEnum, 0);
            zombieCounter[zombieMark.zombieEnum] += zombieMark.spawnNumberOfTime;
        }
        //최대 숫자
        var counterMaxZombie = new Dictionary<GameEnums, int>();
        // Keeps, per type, the largest count seen in any single section rather than the stage
        // total; 6 in one section and 9 in another gives 9.
        foreach (var kv in counterPerMeter)
        {
            foreach (var subKv in kv.Value)
            {                
                if (counterMaxZombie.ContainsKey(subKv.Key) == false)
                    counterMaxZombie.Add(subKv.Key, 0);
                if (counterMaxZombie[subKv.Key] < subKv.Value)
                    counterMaxZombie[subKv.Key] = subKv.Value;
            }
        }

        //좀비 지역변수에 추가
        var cacheList = new List<GameObject>();
        foreach (var kv in counterMaxZombie)
        {
            // Loads the zombie bundle only when the prefab isn't already available, and waits for
            // that load before using it.
            ZombieProperty zombieProperty = Singleton<GameMgr>.Instance.dataMgr.GetZombiePropByType(kv.Key);
            GameObject prefabZombie = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(zombieProperty.prefabPath);
            if (null == prefabZombie)
            {
                yield return StartCoroutine(Singleton<GameMgr>.Instance.prefabLoader.LoadPrefab("resource_prefab/zombies.unity3d", zombieProperty.prefabPath));
                prefabZombie = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(zombieProperty.prefabPath);
            }

            // Example: a peak of 20 gives ceil(13.0) = 13 instances; a peak of 30 gives ceil(19.5)
            // = 20, which the next line cuts to 15.
            int cacheAmt = Mathf.CeilToInt(kv.Value * 0.65f); //0.65 is magic number
            cacheAmt = cacheAmt < 15 ? cacheAmt : 15; //instantiate limit per GameEnums(ZombieType)
            for (int i = 0; i < cacheAmt; i++)
            {
                // All instances of this type are taken before any is returned, so each Use is made
                // while the earlier ones are still out.
                GameObject goZombie = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabZombie, Vector3.zero, Quaternion.identity);
                cacheList.Add(goZombie);  
            }
            foreach (var go in cacheList)
                Singleton<GameMgr>.Instance.reuseMgr.Disuse(go);
            cacheList.Clear();
        }
    }
    #endregion

    /// <summary>
    /// Order matters: event lists are reset, the strategy is created, given its localized texts and
    /// started, then the spawner is readied, marks counted and the pool filled; this coroutine ends
    /// only after CacheZombies has finished.
    /// </summary>
    public IEnumerator Ready(StageProperty stageProperty)
    {
        // Dropping earlier subscribers also replaces the null left by CheckResult after a previous
        // outcome, so a result can fire again.
        onStageSuccess = delegate { }; //delegate 초기화
        onStageFailure = delegate { }; //delegate 초기화
        pty = stageProperty;

        // CreateStrategy returns null for a clear type it doesn't list.
        strategy = StageClear.CreateStrategy(stageProperty.clearType); 
        strategy.SetContentFormat(Singleton<GameMgr>.Instance.dataMgr.GetLang(stageProperty.linkStageTyPty.contentFormatKey),
                                                    Singleton<GameMgr>.Instance.dataMgr.GetLang(stageProperty.linkStageTyPty.progressFormatKey));
        strategy.Strategize(this);

        if (null != _spawnerZombiePivotTarget)
            _spawnerZombiePivotTarget.Ready(this);

        zombieCountWithoutRobber = CountZombieWithoutRobber(_spawnerZombiePivotDist, _spawnerZombiePivotTarget);
        yield return StartCoroutine(CacheZombies());
    }

    void OnEnable()
    {
        // Each enable starts another polling loop that runs for as long as the coroutine lives.
        StartCoroutine(DelayUpdate());
    }

    IEnumerator DelayUpdate()
    {
        while(true)
        {
            CheckResult();
            // Checks the state about three times a second rather than every frame.
            yield return new WaitForSeconds(0.3f);
        }
    }
    /// <summary>
    /// Static so it can count from any pair of spawners, either of which may be null; e.g. marks
    /// with 3 and 2 plus a robber with 4 give 5, inactive marks included.
    /// </summary>
    public static int CountZombieWithoutRobber(SpawnerZombiePivotDist spawnerZombie1, SpawnerZombiePivotTarget spawnerZombie2)
    {
        List<DummyZombieMark> zombieMarkList = new List<DummyZombieMark>();
        if (null != spawnerZombie1)
        {
            var _checkList1 = spawnerZombie1.GetComponentsInChildren<DummyZombieMark>(true);
            foreach (var _check in _checkList1) zombieMarkList.Add(_check);
        }
        if (null !=spawnerZombie2)
        {
            var _checkList2 = spawnerZombie2.GetComponentsInChildren<DummyZombieMark>(true);
            foreach (var _check in _checkList2) zombieMarkList.Add(_check);
        }

        int counter = 0;
        foreach (var zombieMark in zombieMarkList)
        {
            if (zombieMark.zombieEnum == GameEnums.eZombieRobber) continue; 
            counter += zombieMark.spawnNumberOfTime;
        }

        return counter;
    }

    /// <summary>
    /// Single entry point for stage events; the strategy decides which event kinds matter.
    /// </summary>
    public void Poll(StageClearArg thatArgs)
    {
        strategy.Count(thatArgs);
    }

    public void CheckResult()
    {
        // Once either event has fired and been set to null, this test fails and nothing more is
        // raised until Ready assigns fresh delegates.
        if ((onStageSuccess != null) && (onStageFailure != null))
        {
            if (state == StageState.eSuccess)
            {
                onStageSuccess();
                // Nulling makes the outcome fire once even though the state stays eSuccess on
                // later ticks.
                onStageSuccess = null;
            }
            else if (state == StageState.eFail)
            {
                onStageFailure();
                onStageFailure = null;
            }
        }
    }
    /// <summary>
    /// Subscribed to each spawned zombie's onReady in OnCreatedZombieByStageMgr.
    /// </summary>
    public void OnWakeUpZombie(ZombiePropertyCache zpc)
    {
        this.activeZombies.Add(zpc);

        if (onWakeUpZombie != null)
            onWakeUpZombie(zpc);
    }
    
    /// <summary>
    /// Subscribed to each zombie's onDie; reports the kill, then may drop an item, then may drop
    /// money.
    /// </summary>
    public void OnDieZombie(ZombiePropertyCache zpc)
    {
        this.activeZombies.Remove(zpc);

        // Read before any drop so both drops appear at the head's position.
        Vector3 deadPosition = zpc.boneHeadTr.position;

        Singleton<GameMgr>.Instance.resultMgr.CountKilledZombie(zpc.pty.zombieType);
        ArgsByKilledZombie stageEventArgs = new ArgsByKilledZombie();
        stageEventArgs.killedZombieType = zpc.pty.zombieType;
        stageEventArgs.killedZombieID = zpc.pty.id;
        stageEventArgs.killedZombieCount = 1;
        // The kill reaches the strategy through Poll with a count of 1.
        Poll(stageEventArgs);

        Singleton<GameMgr>.Instance.missionMgr.WriteAboutKillZombie(zpc.pty.zombieType, zpc.health.beHitParams.dmgOwner1, zpc.health.beHitParams.dmgOwner2);

        // A dropID of zero or less means the zombie has no item drop.
        if (0 < zpc.pty.dropID)
        {
            // Example: dropRate 30 passes on draws 0 to 29, that is 30 of the 100 values.
            int probabilityEvent = MT19937DropItem.Range(0, 100);//[minValue, maxValue)
            if (zpc.pty.dropRate > probabilityEvent)
            {
                DropItem itemPerZombie = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<DropItem>(zpc.pty.dropID);
                if (itemPerZombie != null)
                {
                    GameObject prefabPropItem = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab(itemPerZombie.prefabPath);
                    if (null != prefabPropItem)
                    {
                        // The pooled object is re-parented and placed half a unit above the head,
                        // then its item and collision parts are readied before
                        // GHelper.ActionDropPropItem acts on its Rigidbody.
                        GameObject goPropItem = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabPropItem, Vector3.zero, Quaternion.identity);
                        goPropItem.transform.SetParent(Singleton<GameMgr>.Instance.parentMgr.etcParent);
                        goPropItem.transform.position = deadPosition + Vector3.up * 0.5f;
                        goPropItem.transform.rotation = Quaternion.identity;
                        PropItem itemPropItem = goPropItem.GetComponentInChildren<PropItem>();
                        itemPropItem.Ready();
                        PropCollisionActivation itemPropCollisionActivation = goPropItem.GetComponentInChildren<PropCollisionActivation>();
                        itemPropCollisionActivation.Ready();
                        var rbPropitem = goPropItem.GetComponent<Rigidbody>();
                        GHelper.ActionDropPropItem(rbPropitem);
                        activePropItems.Add(itemPropItem);
                        // Lets OnInactivePropItem take it out of activePropItems later.
                        itemPropItem.onInactive += OnInactivePropItem;
                    }
                }
            }
        }

        /*화폐 처리*/
        if (Singleton<GameMgr>.Instance.dataMgr.conf.moneyDropRate < MT19937.Range(0, 100))
            return;
        // Reached only when the draw did not exceed moneyDropRate. The stage's money share is
        // split over the expected number of money drops: clearMoney 1000 at moneyAssignRate 0.5
        // gives 500, and 40 non-robber zombies at moneyDropRate 50 give 20 drops, so 25 each.
        float reqMoneyQty = pty.clearMoney.GetValue() * Singleton<GameMgr>.Instance.dataMgr.conf.moneyAssignRate;   
        float moneySeparateNum = zombieCountWithoutRobber * (Singleton<GameMgr>.Instance.dataMgr.conf.moneyDropRate * 0.01f);
        // When the expected drop count is zero or less, the divisor becomes 1, so the whole share
        // goes into one drop.
        float eachDroppedMoney = reqMoneyQty / (0f >= moneySeparateNum ? 1f : moneySeparateNum);
        // Example: moneySumVariation 0.1 draws a factor between 0.9 and 1.1; 25 × 1.1 = 27.5,
        // which rounds to 28.
        float moneyVariation = (MT19937.Range(1 - Singleton<GameMgr>.Instance.dataMgr.conf.moneySumVariation, 1 + Singleton<GameMgr>.Instance.dataMgr.conf.moneySumVariation));
        int currencyQty = Mathf.RoundToInt(eachDroppedMoney * moneyVariation);

        if (0 >= currencyQty) //화폐 개수가 0이하면 드랍할 필요 없음
            return;
        GameObject goPrefab = Singleton<GameMgr>.Instance.prefabLoader.GetPrefab("Prefabs/Props/PropItemMoney");
        if (null == goPrefab)
            return;

        GameObject goPropItemMoney = Singleton<GameMgr>.Instance.reuseMgr.Use(goPrefab, deadPosition, Quaternion.identity);
        // Larger factors give larger coins: a factor of 1.1 gives scale 1.33.
        goPropItemMoney.transform.localScale = Vector3.one * (1f + moneyVariation * 0.3f);
        PropItemMoney propItemMoney = goPropItemMoney.GetComponentInChildren<PropItemMoney>();
        propItemMoney.Ready();
        propItemMoney.softCurrency = currencyQty;
        PropCollisionActivation propCollisionActivation = goPropItemMoney.GetComponentInChildren<PropCollisionActivation>();
        propCollisionActivation.Ready();
        var rbMoney = goPropItemMoney.GetComponent<Rigidbody>();
        GHelper.ActionDropPropItem(rbMoney);
        activePropItems.Add(propItemMoney);
        propItemMoney.onInactive += OnInactivePropItem;
    }
    /// <summary>
    /// Hands spawning to GenerateZombie's coroutine, passing CanGenZombieByStageMgr as the gate and
    /// OnCreatedZombieByStageMgr as the callback for each zombie made.
    /// </summary>
    public void GenerateZombieBy(GameEnums zombieEnum, Vector3 position, Quaternion rotation, int spawnNumberOfTime, float wakeUpDelay, float spawnTerm, Transform pivotTarget)
    {
        StartCoroutine(GenerateZombie.GenZombieByCoroutine(zombieEnum, position, rotation,
                                                                CanGenZombieByStageMgr, OnCreatedZombieByStageMgr,
                                                                spawnNumberOfTime, wakeUpDelay, spawnTerm, pivotTarget));
    }

    /// <summary>
    /// Only robbers are random: they pass when the draw from Range(0, 100) is below
    /// robberSpawnRate, e.g. a rate of 25 passes on draws 0 to 24; every other type always passes.
    /// </summary>
    public bool CanGenZombieByStageMgr(GameEnums zombieEnums)
    {
        if (zombieEnums == GameEnums.eZombieRobber)
        {
            int rand = MT19937.Range(0, 100);
            if (rand < pty.robberSpawnRate)
                return true;
            else
                return false;
        }
        return true;
    }

    /// <summary>
    /// Wires the new zombie's ready and death events to this manager, then starts its behaviour for
    /// this stage.
    /// </summary>
    void OnCreatedZombieByStageMgr(ZombiePropertyCache zpc)
    {         
        zpc.onReady += OnWakeUpZombie;
        zpc.onDie += OnDieZombie;

        switch (zpc.pty.zombieType)
        {
            case GameEnums.eZombieRobber:
                // A robber is given pty.robberCurrencyQty; the cast expects robber zombies to
                // carry a ZombieAIRobber.
                ZombieAIRobber ai_robber = zpc.ai as ZombieAIRobber;
                ai_robber.SetSoftCurrency(pty.robberCurrencyQty);
                break;
        }
        switch (pty.clearType)
        {
            // Defence stages start zombies in stateIdle; every other clear type starts them in
            // stateReady.
            case GameEnums.eClearDefence:
                zpc.beh.Ready(ZombieAIBase.stateIdle, pty.stageID);
                break;
            default:
                zpc.beh.Ready(ZombieAIBase.stateReady, pty.stageID);
                break;
        }
    }

    /// <summary>
    /// Unsubscribes first so a pooled instance used again later doesn't keep this handler; matches
    /// by GameObject instance ID, and an item not in the list is ignored.
    /// </summary>
    void OnInactivePropItem(PropItem thatPropItem)
    {
        thatPropItem.onInactive -= OnInactivePropItem;

        int idx = activePropItems.FindIndex((PropItem propItem) =>
                        {
                            return thatPropItem.gameObject.GetInstanceID() == propItem.gameObject.GetInstanceID();
                        });
        if (0 > idx)
            return;
        activePropItems.RemoveAt(idx);
    }
}
#region Argument
/// <summary>
/// Base event passed to StageMgr.Poll; e tells a strategy which subclass to cast the argument to.
/// </summary>
[Serializable]
public class StageClearArg //for casting
{
    public enum EventEnums
    {
        eKilledZombie = 0,
        eAcqItem,
        eHeroEnterEscapeArea,
        eZombieEnterEscapeArea,        
    }
    public EventEnums e;
    public StageClearArg(EventEnums thatEventEnum) { e = thatEventEnum; }
}

/// <summary>
/// Built by OnDieZombie for each death.
/// </summary>
[Serializable]
public class ArgsByKilledZombie : StageClearArg
{
    public GameEnums killedZombieType;
    public int killedZombieID;
    public int killedZombieCount;
     public ArgsByKilledZombie() : base(EventEnums.eKilledZombie) { }
}
/// <summary>
/// StageClearAcqItem reads only acqItemID; each matching event counts as one whatever acqItemAmt
/// holds.
/// </summary>
[Serializable]
public class ArgsAcqItem : StageClearArg
{
    public int acqItemID;
    public int acqItemAmt;
    public ArgsAcqItem() : base(EventEnums.eAcqItem) { }
}
[Serializable]
public class ArgsHeroEnterEscapeArea : StageClearArg
{
    public ArgsHeroEnterEscapeArea() : base(EventEnums.eHeroEnterEscapeArea) { }
}
/// <summary>
/// StageClearChase reads zpc's pty and GameObject, so zpc must be set.
/// </summary>
[Serializable]
public class ArgsZombieEnterEscapeArea : StageClearArg
{
    public ZombiePropertyCache zpc;
    public ArgsZombieEnterEscapeArea() : base(EventEnums.eZombieEnterEscapeArea) { }
}
#endregion
#region StageClear
/// <summary>
/// Base strategy holding the state that StageMgr.state exposes plus the two format strings;
/// subclasses override Count to react to events and Strategize to start their coroutines on the
/// StageMgr, since a plain class cannot run them.
/// </summary>
public abstract class StageClear
{
    public StageState state { get; protected set; }

    #region C2
    public StageMgr stageMgr { get; private set; }
    protected StageProperty _stageProperty;
    protected string _contentFormat;
    protected string _progressFormat;
    #endregion

    /// <summary>
    /// Overrides call this first because they use stageMgr right after.
    /// </summary>
    public virtual void Strategize(StageMgr thatStageMgr) { stageMgr = thatStageMgr; }
    public void SetContentFormat(string contentFormat, string progressFormat) { _contentFormat = contentFormat; _progressFormat = progressFormat; }
    /// <summary>
    /// The default ignores every event, so a strategy that doesn't override it never changes state
    /// from events.
    /// </summary>
    public virtual void Count(StageClearArg thatArgs) { }

    public virtual string GetStageClearCondition() { return _contentFormat; }
    public virtual string GetStageClearProgress() { return _progressFormat; }

    /// <summary>
    /// Maps clear types to strategy classes; any other value returns null.
    /// </summary>
    public static StageClear CreateStrategy(GameEnums e)
    {         
        StageClear strategy = null;
        switch (e)
        {
            //Clear
            case GameEnums.eClearBreak: {
                strategy = new StageClearBreak();
            } break;
            case GameEnums.eClearHunt: {
                strategy = new StageClearHunt();
            } break;
            case GameEnums.eClearDefence: {
                strategy = new StageClearDefence();
            } break;
            case GameEnums.eClearSurvive: {
                strategy = new StageClearSurvivalTime();
            } break;
            case GameEnums.eClearSearch: {
                strategy = new StageClearAcqItem();
            }  break;
            case GameEnums.eClearChase: {
                strategy = new StageClearChase();
            }  break;
        }
        return strategy;
    }
}

/// <summary>
/// Succeeds when the hero enters the escape area; progress shows the hero's distance to it.
/// </summary>
public class StageClearBreak : StageClear
{
    int betweenDist;

    public override void Strategize(StageMgr thatStageMgr)
    {
        base.Strategize(thatStageMgr);
        stageMgr.StartCoroutine(CheckHeroPosition());
    }

    IEnumerator CheckHeroPosition()
    {
        // Large start value shown until the hero is found.
        betweenDist = 9999;
        yield return stageMgr.StartCoroutine(Singleton<GameMgr>.Instance.WaitForHeroToFind());

        PropEscapeArea propEscapeArea = stageMgr.GetComponentInChildren<PropEscapeArea>();
        Collider collider = propEscapeArea.GetComponent<Collider>();
        float halfLen = collider.bounds.size.x * 0.5f;

        do
        {
            // Stops updating if the hero is gone, then shows 0.
            if (null == Singleton<GameMgr>.Instance.heroPropertyCache)
                break;
            float betweenDistFloat = Singleton<GameMgr>.Instance.heroPropertyCache.transform.position.x - propEscapeArea.transform.position.x; //can be negative
            // Example: hero at x 100 and an area at x 130 that is 10 wide: |−30| − 5 = 25.
            betweenDist = Mathf.Abs(Mathf.CeilToInt(Mathf.Abs(betweenDistFloat) - halfLen));
            stageMgr.OnChangedClearProgress();
            yield return new WaitForSeconds(0.5f);
        } while (StageState.ePlay == state);

        betweenDist = 0;
        stageMgr.OnChangedClearProgress();
    }

    public override void Count(StageClearArg thatArgs)
    {
        switch (thatArgs.e)
        {            
            case StageClearArg.EventEnums.eHeroEnterEscapeArea:
                state = StageState.eSuccess;
                break;            
            default:
                break; //거릿길에 좀비와의 조우, 목표물과의 충돌 등이 있으나 스테이지의 클리어 조건에는 해당되지 않음
        }
    }
    public override string GetStageClearProgress() { return GHelper.TryStringFormat(_progressFormat, betweenDist); }
}


/// <summary>
/// After surviving clearArgs[0] seconds, one randomly chosen escape area is shown, and entering it
/// wins.
/// </summary>
public class StageClearSurvivalTime : StageClear
{
    float reqSurvivalTime;
    int remainTime;
    protected string _contentFormat2;
    public event Action<int> onUpdateBetweenDist = delegate { };
    public int betweenDist { get; private set; }
    PropEscapeArea selectedEscapeArea;
    public override void Strategize(StageMgr thatStageMgr)
    {
        base.Strategize(thatStageMgr);
        // clearArgs[0] is seconds, parsed independently of culture; clearArgs[1] is the language
        // key for the second-phase condition.
        float.TryParse(stageMgr.pty.clearArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out reqSurvivalTime);
        // Example: 125 seconds fills the condition with "02:05".
        _contentFormat = GHelper.TryStringFormat(_contentFormat, GHelper.TryStringFormat("{0:D2}:{1:D2}", (int)reqSurvivalTime / 60, (int)reqSurvivalTime % 60));
        _contentFormat2 = Singleton<GameMgr>.Instance.dataMgr.GetLang(stageMgr.pty.clearArgs[1]);
        PropEscapeArea[] propEscapeAreaList = stageMgr.GetComponentsInChildren<PropEscapeArea>(true);
        foreach (var peaInActive in propEscapeAreaList)
        {
            // All escape areas are hidden so that only the chosen one shows later.
            peaInActive.gameObject.SetActive(false);
        }
        // The draw is used as an index, so the stage needs at least one escape area.
        int num= MT19937.Range(0, propEscapeAreaList.Length);
        selectedEscapeArea = propEscapeAreaList[num];
        stageMgr.StartCoroutine(WaitForSurvivalTime());
    }

    IEnumerator WaitForSurvivalTime()
    {
        yield return stageMgr.StartCoroutine(Singleton<GameMgr>.Instance.WaitForHeroToFind());

        HeroPropertyCache hpc = Singleton<GameMgr>.Instance.heroPropertyCache;
        // Measures from the hero's survival time at this point, so time before the hero was found
        // is not counted.
        float beginSurvivalTime = hpc.beh.survivalTime;

        do
        {
            yield return new WaitForSeconds(0.5f);
            // Example: 125 required and 30.2 s elapsed gives ceil(94.8) = 95, shown as "01:35";
            // the loop ends once this reaches 0 or less.
            remainTime = Mathf.CeilToInt(reqSurvivalTime - (hpc.beh.survivalTime - beginSurvivalTime));
            stageMgr.OnChangedClearProgress();
        }
        while (0 < remainTime);

        selectedEscapeArea.gameObject.SetActive(true);
        Collider collider = selectedEscapeArea.GetComponent<Collider>();
        float halfLen = collider.bounds.size.x * 0.5f;
        // Switches the condition to the second-phase text and blanks the progress format, so
        // GetStageClearProgress returns empty from here on.
        _contentFormat = _contentFormat2;
        stageMgr.OnChangedClearCondition();
        _progressFormat = string.Empty;
        stageMgr.OnChangedClearProgress();

        do
        {
            if (null == hpc || null == selectedEscapeArea)
                break;
            // Signed distance to the near edge: area at 200, hero at 150 and half-width 10 give
            // 40; a hero at 230 gives −30 + 10 = −20.
            float betweenDistFloat = selectedEscapeArea.transform.position.x - hpc.transform.position.x; //can be negative
            if (0f <= betweenDistFloat) betweenDistFloat -= halfLen;
            else betweenDistFloat += halfLen;

            betweenDist = Mathf.CeilToInt(betweenDistFloat);
        
            // The distance in this phase goes out through onUpdateBetweenDist, not the progress
            // text.
            if (onUpdateBetweenDist != null)
                onUpdateBetweenDist(betweenDist);
            
            yield return new WaitForSeconds(0.5f);
        } while (StageState.ePlay == state);

        betweenDist = 0;
        if (onUpdateBetweenDist != null)
            onUpdateBetweenDist(betweenDist);
    }
    public override void Count(StageClearArg thatArgs)
    {
        switch (thatArgs.e)
        {
            case StageClearArg.EventEnums.eHeroEnterEscapeArea:
                state = StageState.eSuccess;
                break;        
            default:
                break;
        }
    }
    public override string GetStageClearProgress() 
    {
        if (string.Empty == _progressFormat)
            return string.Empty;
        return GHelper.TryStringFormat(_progressFormat, GHelper.TryStringFormat("{0:D2}:{1:D2}", remainTime / 60, remainTime % 60)); 
    }
}


/// <summary>
/// Succeeds after clearArgs[1] acquisitions of the item whose ID is clearArgs[0].
/// </summary>
public class StageClearAcqItem : StageClear
{
    int _reqItemID;
    int _reqItemCount;
    int _acqItemCount;
    public override void Strategize(StageMgr thatStageMgr)
    {
        base.Strategize(thatStageMgr);

        // Arguments that fail to parse leave 0.
        int.TryParse(stageMgr.pty.clearArgs[0], out _reqItemID);
        int.TryParse(stageMgr.pty.clearArgs[1], out _reqItemCount);
    }

    public override void Count(StageClearArg thatArgs)
    {
        switch (thatArgs.e)
        {
            case StageClearArg.EventEnums.eAcqItem:
                CountAcqItem(thatArgs as ArgsAcqItem);
                break; 
            default:
                break;
        }
    }

    private void CountAcqItem(ArgsAcqItem thatArgs)
    {
        if (null == thatArgs)
            return;

        if (_reqItemID == thatArgs.acqItemID)
        {
            // Counts events, not acqItemAmt.
            _acqItemCount ++;
            stageMgr.OnChangedClearProgress();
            if (_reqItemCount <= _acqItemCount)
                state = StageState.eSuccess;
        }
    }

    /// <summary>
    /// This type reports no condition text.
    /// </summary>
    public override string GetStageClearCondition() { return string.Empty; }
}

/// <summary>
/// The target zombie type must be killed clearArgs[2] times before clearArgs[1] distinct instances
/// of it reach the zombie escape area.
/// </summary>
public class StageClearChase : StageClear
{
    int _reqZombieEscaperID;
    int _reqZombieEscaperCount;
    int _reqZombieEscaperKillCount;
    HashSet<int> _zombieEscaperInstanceIDs = new HashSet<int>();
    int _zombieEscaperKilledCount;
    int betweenDist;

    public override void Strategize(StageMgr thatStageMgr)
    {
        base.Strategize(thatStageMgr);

        int.TryParse(stageMgr.pty.clearArgs[0], out _reqZombieEscaperID);
        int.TryParse(stageMgr.pty.clearArgs[1], out _reqZombieEscaperCount);
        int.TryParse(stageMgr.pty.clearArgs[2], out _reqZombieEscaperKillCount);
        stageMgr.StartCoroutine(ForProgressCoroutine());
    }
    /// <summary>
    /// Polls activeZombies once a second until a zombie with the required ID appears, then every
    /// 0.5 s shows its distance to PropEscapeAreaForZombie until the stage leaves ePlay.
    /// </summary>
    public IEnumerator ForProgressCoroutine()
    {
        betweenDist = 999;
        ZombiePropertyCache targetZpc = null;
        do
        {                                  
            List <ZombiePropertyCache> activeZombies = stageMgr.activeZombies;
            for(int i = 0; i < activeZombies.Count; i++)
            {
                if (activeZombies[i].pty.id != _reqZombieEscaperID)
                    continue;

                targetZpc = activeZombies[i];
                break;
            }
            yield return new WaitForSeconds(1f);
        } while (null == targetZpc);

        PropEscapeAreaForZombie propEscapeAreaForZombie = stageMgr.GetComponentInChildren<PropEscapeAreaForZombie>();
        Collider collider = propEscapeAreaForZombie.GetComponent<Collider>();
        float halfLen = collider.bounds.size.x * 0.5f;

        do
        {
            if (null == targetZpc)
                break;
            if (null == propEscapeAreaForZombie)
                break;
            float betweenDistFloat = targetZpc.transform.position.x - propEscapeAreaForZombie.transform.position.x; //can be negative
            betweenDist = Mathf.Abs(Mathf.CeilToInt(Mathf.Abs(betweenDistFloat) - halfLen));
            stageMgr.OnChangedClearProgress();
            yield return new WaitForSeconds(0.5f);
        } while (StageState.ePlay == state);
        // On failure the distance reads 0; on success it keeps its last value.
        if (StageState.eFail == state)
            betweenDist = 0;
        stageMgr.OnChangedClearProgress();
    }
    public override void Count(StageClearArg thatArgs)
    {
        switch (thatArgs.e)
        {
            case StageClearArg.EventEnums.eKilledZombie:
                CountKilledZombie(thatArgs as ArgsByKilledZombie);
                break;
            case StageClearArg.EventEnums.eZombieEnterEscapeArea:
                CountZombieEnterEscapeArea(thatArgs as ArgsZombieEnterEscapeArea);
                break;
            default:
                break;
        }
    }
    void CountKilledZombie(ArgsByKilledZombie args)
    {
        if (null == args)
            return;
        if (_reqZombieEscaperID != args.killedZombieID)
            return;

        // Adds the event's count, which is 1 for each OnDieZombie call.
        _zombieEscaperKilledCount += args.killedZombieCount;

        // Only a stage still in ePlay can change, so the first outcome stands.
        if (_reqZombieEscaperKillCount <= _zombieEscaperKilledCount)
            if (StageState.ePlay == state)
                state = StageState.eSuccess;
    }

    public void CountZombieEnterEscapeArea(ArgsZombieEnterEscapeArea args)
    {
        if (null == args)
            return;
        // A required ID of 0 or less turns this failure rule off.
        if (0 < _reqZombieEscaperID && _reqZombieEscaperID == args.zpc.pty.id)
        {
            // Instance IDs make one zombie entering several times count once.
            if (_zombieEscaperInstanceIDs.Contains(args.zpc.gameObject.GetInstanceID()) == false)
                _zombieEscaperInstanceIDs.Add(args.zpc.gameObject.GetInstanceID());

            if (_reqZombieEscaperCount <= _zombieEscaperInstanceIDs.Count)
                if (StageState.ePlay == state)
                    state = StageState.eFail;
        }
    }

    public override string GetStageClearProgress() { return GHelper.TryStringFormat(_progressFormat, betweenDist); }
}
#endregion
