/*
 * Tutorial steps watch hero and zombie events and finish when a configured count or position is
 * reached. TutorFactory turns a TutorData record into the matching step and hands it the data.
 * TutorMgr then sets itself as the step's manager, calls Ready once and polls Update. In Ready,
 * each step reads its settings from the data's JSON arguments, subscribes to game events and
 * spawns NGUI markers under the kit root, registering every unsubscribe and cleanup on its
 * onTutorFinish event. Update raises that event once the goal is met, after flagging the step
 * finished so that later callbacks return early.
 */
using System;
using System.Collections.Generic;
using fastJSON;
using UnityEngine;

public class TutorFactory
{
    /// <summary>
    /// Returns null for a type with no case here, and for the swap step when SwapTutor.IsCreation()
    /// declines; only a non-null step receives the data.
    /// </summary>
    public static Tutor Create(TutorData tutorData)
    {
        Tutor ret = null;

        switch (tutorData.tutorType)
        {
        case GameEnums.eTutorMoveRight :
            ret = new MoveRightTutor();
            break;
            
        case GameEnums.eTutorFire :        
            ret = new FireTutor();
            break;

        case GameEnums.eTutorKick :        
            ret = new KickTutor();
            break;
            
        case GameEnums.eTutorKickCharger :        
            ret = new KickChargerTutor();
            break;
            
        case GameEnums.eTutorReload :        
            ret = new ReloadTutor();
            break;

        case GameEnums.eTutorThrow :        
            ret = new ThrowTutor();
            break;
            
        case GameEnums.eTutorSwapGun :        
            if(SwapTutor.IsCreation()){
                ret = new SwapTutor();            
            }
            break;
        }
        
        if(null != ret){
            ret.SetTutorData(tutorData);
        }
        
        return ret;
    }
}

/// <summary>
/// Base for steps: subclasses implement Ready for setup, called once after SetTutorMgr, and Update
/// for the periodic goal check.
/// </summary>
public abstract class Tutor
{
    public abstract void    Ready();
    public abstract void    Update();


    public TutorMgr         tutorMgr    { get; private set; }
    public TutorData        tutorData   { get; private set; }
    /// <summary>
    /// Bit flags; IncludeStatus only ORs bits in, so a step once marked finished stays finished.
    /// </summary>
    public TutorStatus      tutorStatus { get; private set; }

    public void SetTutorMgr(TutorMgr thatTutorMgr)
    {
        tutorMgr = thatTutorMgr;
    }

    public void IncludeStatus(TutorStatus status)
    {
        tutorStatus |= status;
    }

    public bool HasStatus(TutorStatus status)
    {
        // True if any bit of the given mask is set, so a combined mask matches on either flag.
        return (0 != (tutorStatus & status));
    }

    public void SetTutorData(TutorData thatTutorData)
    {
        tutorData = thatTutorData;
    }

    /// <summary>
    /// Finds the first follower whose searchKey matches, destroys it and removes it from the list;
    /// with no match the list is unchanged. Searching by key lets event handlers that only know the
    /// target object reach its marker.
    /// </summary>
    public static void DestroyUIFollow(List<UIFollower> UIs, int searchKey)
    {
        for (int i = 0; i < UIs.Count; i++)
        {
            if (searchKey != UIs[i].searchKey)
            {
                continue;
            }

            UIs[i].OnReleaseWithDestroy();
            UIs.RemoveAt(i);
            // Leaving right after RemoveAt removes at most one follower per call, even if keys
            // repeat.
            break;
        }
    }

    /// <summary>
    /// Shows goViewOrHide while at least one follower's sprite is active and hides it otherwise, so
    /// a hint arrow appears only when some marked target is shown; followers without a sprite are
    /// skipped. activeSelf is checked first so that SetActive is called only on an actual change.
    /// </summary>
    public static void ViewOrHide(List<UIFollower> UIs, GameObject goViewOrHide)
    {
        bool targetIsOutcamera = false;

        for (int i = 0; i < UIs.Count; i++)
        {
            var follower = UIs[i];

            if (null == follower.goSprite)
            {
                continue;
            }

            if (follower.goSprite.activeSelf)
            {
                targetIsOutcamera = true;
                break;
            }
        }

        if (targetIsOutcamera)
        {
            if (false == goViewOrHide.activeSelf)
            {
                goViewOrHide.SetActive(true);
            }
        }
        else if (goViewOrHide.activeSelf)
        {
            goViewOrHide.SetActive(false);
        }
    }
}

public class MoveRightTutor : Tutor
{
    /// <summary>
    /// Starts with an empty handler so it is never null; Ready appends the cleanup steps in the
    /// order they must run.
    /// </summary>
    public event Action onTutorFinish = () => { };

    public float pointX { get; private set; }
    public Transform heroTr { get; private set; }
    public GameObject goArrow { get; private set; }
    
    public override void Ready()
    {
        Dictionary<string, object> dic = JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);
        
        // pointX is first the "right" offset (0 if absent) and then becomes an absolute x by
        // adding the hero's position at Ready: a hero at x 3 with right 5 gives a goal of 8.
        pointX = GHelper.DicToObject<float>(dic, "right", 0f);
        heroTr = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
        pointX += heroTr.position.x;

        goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);        
        goArrow.SetActive(true);
        // The arrow is a copy of the kit's arrow sprite placed under the kit root at rightPoint;
        // the finish handler destroys it.
        goArrow.transform.position = tutorMgr.kit.rightPoint.position;

        onTutorFinish += () =>
        {
            UnityEngine.Object.Destroy(goArrow);
            goArrow = null;
        };

        IncludeStatus(TutorStatus.eTutorTraining);
    }

    public override void Update()
    {
        // Strictly greater: the hero must pass the goal, not just reach it. TutorMgr skips Update
        // once the finish flag is set, so the finish handlers run a single time.
        if (pointX < heroTr.position.x)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if (null != onTutorFinish)
            {
                onTutorFinish();
            }
        }
    }
}

/// <summary>
/// Asks the player to kill a number of zombies of the target type, or of any type for eZombieAny,
/// marking each candidate with a fire sprite.
/// </summary>
public class FireTutor : Tutor
{
    public event Action onTutorFinish = () => { };
    List<UIFollower> UIs = new List<UIFollower>();

    public GameEnums targetType { get; private set; }
    public int count { get; private set; }
    public int currentCount { get; private set; }
    public float dist { get; private set; }
    public GameObject goArrow { get; private set; }

    public override void Ready()
    {
        Dictionary<string, object> dic = JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);        
        // "target" names a zombie type; count defaults to 0, which finishes the step on the first
        // Update.
        targetType = GameEnumUtil.StringToEnum(GHelper.DicToObject<string>(dic, "target", string.Empty));
        count = GHelper.DicToObject<int>(dic, "count", 0);
        currentCount = 0;
        // dist defaults to -1; only a positive dist makes each marker also receive the hero's
        // transform together with the distance.
        dist = GHelper.DicToObject<float>(dic, "dist", -1f);        
        
        Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie += OnWakeUpZombie;
        onTutorFinish += () =>
        {
            Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie -= OnWakeUpZombie;
        };
        
        // Zombies that were already awake before Ready never raise onWakeUpZombie, so they are run
        // through the same handler by hand.
        var aZPC = Singleton<GameMgr>.Instance.stageMgr.activeZombies;
        for (int i = 0; i < aZPC.Count; i++)
        {
            OnWakeUpZombie(aZPC[i]);
        }

        goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);
        goArrow.SetActive(true);
        goArrow.transform.position = tutorMgr.kit.firePoint.position;

        // Runs after the unsubscribe handler above, in order of registration, and releases every
        // marker still on screen.
        onTutorFinish += () =>
        {
            UnityEngine.Object.Destroy(goArrow);
            goArrow = null;

            for (int i = 0; i < UIs.Count; i++)
            {
                UIs[i].OnReleaseWithDestroy();
            }
            UIs.Clear();
        };

        IncludeStatus(TutorStatus.eTutorTraining);
    }

    private void OnWakeUpZombie(ZombiePropertyCache zpc)
    {
        if (HasStatus(TutorStatus.eTutorFinish))
        {
            return;
        }

        if (GameEnums.eZombieAny != targetType && targetType != zpc.pty.zombieType)
        {
            return; // eAny type is all zombies
        }



        var obj = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteFire.gameObject);
        obj.SetActive(true);
        var UI = obj.AddComponent<UIFollower>();
        // The marker follows the zombie's head bone; the hero transform and dist go along only
        // when dist is positive.
        UI.Ready(zpc.boneHeadTr, (0 < dist) ? Singleton<GameMgr>.Instance.heroPropertyCache.transform : null, dist);
        // The zombie's instance ID is the key that OnDieZombie later uses to find this marker.
        UI.SetSearchKey(zpc.gameObject.GetInstanceID());

        zpc.onDie += OnDieZombie;
        // Whenever the marker raises onRelease, the onDie subscription for its zombie is dropped
        // with it.
        UI.onRelease += () => { zpc.onDie -= OnDieZombie;  };

        UIs.Add(UI);
    }

    private void OnDieZombie(ZombiePropertyCache zpc)
    {
        // There is no check on how the zombie died: every onDie from a marked zombie adds one and
        // removes that zombie's marker.
        currentCount++;

        var searchKey = zpc.gameObject.GetInstanceID();
        DestroyUIFollow(UIs, searchKey);
    }

    public override void Update()
    {
        // With count 3, the third death finishes the step at the next poll; until then the arrow
        // is shown or hidden by ViewOrHide.
        if (count <= currentCount)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if (null != onTutorFinish)
            {
                onTutorFinish();
            }
        }
        else if (null != goArrow)
        {
            ViewOrHide(UIs, goArrow);
        }
    }
}

/// <summary>
/// Counts melee hits on a target that is either a zombie type or a thrown projectile. Markers still
/// disappear when their target dies, is hit or is disused.
/// </summary>
public class KickTutor : Tutor
{
    public event Action onTutorFinish = () => { };
    List<UIFollower> UIs = new List<UIFollower>();

    public GameEnums targetType { get; private set; }
    public int count { get; private set; }
    public int currentCount { get; private set; }
    public float dist { get; private set; }
    public int arrowCount { get; private set; }
    public GameObject goArrow { get; private set; }
    
    public override void Ready()
    {
        Dictionary<string, object> dic = JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);
        targetType = GameEnumUtil.StringToEnum(GHelper.DicToObject<string>(dic, "target", string.Empty));
        count = GHelper.DicToObject<int>(dic, "count", 0);
        currentCount = 0;
        dist = GHelper.DicToObject<float>(dic, "dist", -1f);

        Singleton<GameMgr>.Instance.heroPropertyCache.meleeWpn.onResult += OnMeleeResult;
        onTutorFinish += () =>
        {
            Singleton<GameMgr>.Instance.heroPropertyCache.meleeWpn.onResult -= OnMeleeResult;
        };
        
        // Target values from eZombieAny up to, but not including, eZombieEnd are zombie types.
        // eThrowerProjectile instead tracks projectiles as they are created, with no sweep over
        // ones that already exist.
        if(GameEnums.eZombieAny <= targetType && targetType < GameEnums.eZombieEnd)
        {
            Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie += OnWakeUpZombie;
            onTutorFinish += () =>
            {
                Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie -= OnWakeUpZombie;
            };

            var aZPC = Singleton<GameMgr>.Instance.stageMgr.activeZombies;
            for (int i = 0; i < aZPC.Count; i++)
            {
                OnWakeUpZombie(aZPC[i]);
            }
        }
        else if (targetType == GameEnums.eThrowerProjectile)
        {
            Singleton<GameMgr>.Instance.parentMgr.onCreateThrowProjectile += OnCreateThrowProjectile;
            onTutorFinish += () =>
            {
                Singleton<GameMgr>.Instance.parentMgr.onCreateThrowProjectile -= OnCreateThrowProjectile;
            };
        }

        goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);
        // The arrow starts hidden; Update reveals it through ViewOrHide only when a marker sprite
        // is active.
        goArrow.SetActive(false);
        goArrow.transform.position = tutorMgr.kit.kickPoint.position;

        onTutorFinish += () =>
        {
            UnityEngine.Object.Destroy(goArrow);
            goArrow = null;
        };

        onTutorFinish += () =>
        {
            for (int i = 0; i < UIs.Count; i++)
            {
                UIs[i].OnReleaseWithDestroy();
            }
            UIs.Clear();
        };

        IncludeStatus(TutorStatus.eTutorTraining);
    }

    private void OnCreateThrowProjectile(ThrowerProjectile tp)
    {
        if (HasStatus(TutorStatus.eTutorFinish))
        {
            return;
        }

        GameObject obj = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteKick.gameObject);
        obj.SetActive(true);
        UIFollower UI = obj.AddComponent<UIFollower>();
        UI.Ready(tp.transform, (0 < dist) ? Singleton<GameMgr>.Instance.heroPropertyCache.transform : null, dist);
        UI.SetSearchKey(tp.gameObject.GetInstanceID());

        // Being hit and being disused both end the marker, through the same handler.
        tp.onBeHit += OnBeHitOrDisuseThrowProjectile;
        tp.onDisuse += OnBeHitOrDisuseThrowProjectile;
        UI.onRelease += () => 
        {
            tp.onBeHit -= OnBeHitOrDisuseThrowProjectile;
            tp.onDisuse -= OnBeHitOrDisuseThrowProjectile;
        };

        UIs.Add(UI);
    }
    
    private void OnBeHitOrDisuseThrowProjectile(ThrowerProjectile tp)
    {
        var searchKey = tp.gameObject.GetInstanceID();
        DestroyUIFollow(UIs, searchKey);
    }

    private void OnWakeUpZombie(ZombiePropertyCache zpc)
    {
        if (HasStatus(TutorStatus.eTutorFinish))
        {
            return;
        }
        
        if (GameEnums.eZombieAny != targetType && targetType != zpc.pty.zombieType)
        {
            return; // eAny type is all zombies
        }

        GameObject obj = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteKick.gameObject);
        obj.SetActive(true);
        UIFollower UI = obj.AddComponent<UIFollower>();
        UI.Ready(zpc.boneHeadTr, (0 < dist) ? Singleton<GameMgr>.Instance.heroPropertyCache.transform : null, dist);
         UI.SetSearchKey(zpc.gameObject.GetInstanceID());

        zpc.onDie += OnDieZombie;
        UI.onRelease += () => { zpc.onDie -= OnDieZombie; };

        UIs.Add(UI);
    }

    private void OnDieZombie(ZombiePropertyCache zpc)
    {
        var searchKey = zpc.gameObject.GetInstanceID();
        DestroyUIFollow(UIs, searchKey);
    }

    public void OnMeleeResult(GameEnums thatTarget, GameObject goTarget)
    {
        // Counts come from the melee weapon's onResult, not from deaths. With eZombieAny every
        // reported result counts, whatever thatTarget is; otherwise only the exact type counts.
        if (GameEnums.eZombieAny <= targetType && targetType < GameEnums.eZombieEnd )
        {
            if (GameEnums.eZombieAny == targetType || targetType == thatTarget)
            {
                currentCount++;
            }
        }
        else if (targetType == GameEnums.eThrowerProjectile )
        {            
            if (targetType == thatTarget) // throw 도구와 kick 타겟이 동일하면 완료
            {
                currentCount++;
            }
        }
    }

    public override void Update()
    {
        if (count <= currentCount)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if (null != onTutorFinish)
            {
                onTutorFinish();
            }
        }
        else if (null != goArrow)         
        {
            ViewOrHide(UIs, goArrow);
        }
    }
}

/// <summary>
/// Counts kicks that land on the target zombie type while that zombie is in its attack state; its
/// marker is shown only during that state.
/// </summary>
public class KickChargerTutor : Tutor
{
    public event Action onTutorFinish = () => { };
    List<UIFollower> UIs = new List<UIFollower>();
    GameObject goArrow;

    public GameEnums zombieType { get; private set; }
    public int kickCount { get; private set; }
    public int kickCurrentCount { get; private set; }

    public override void Ready()
    {
        Dictionary<string, object> dic = JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);
        // "target" must match zpc.pty.zombieType exactly; unlike the fire and kick steps, there is
        // no eZombieAny wildcard.
        zombieType = GameEnumUtil.StringToEnum(GHelper.DicToObject<string>(dic, "target", string.Empty));
        kickCount = GHelper.DicToObject<int>(dic, "count", 0);
        kickCurrentCount = 0;

        Singleton<GameMgr>.Instance.heroPropertyCache.meleeWpn.onResult += OnKickResult;
        onTutorFinish += () =>
        {
            Singleton<GameMgr>.Instance.heroPropertyCache.meleeWpn.onResult -= OnKickResult;
        };

        Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie += OnWakeUpZombie;
        onTutorFinish += () =>
        {
            Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie -= OnWakeUpZombie;
        };

        var aZPC = Singleton<GameMgr>.Instance.stageMgr.activeZombies;
        for (int i = 0; i < aZPC.Count; i++)
        {
            OnWakeUpZombie(aZPC[i]);
        }

        goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);
        goArrow.SetActive(false);
        goArrow.transform.position = tutorMgr.kit.kickPoint.position;

        onTutorFinish += () =>
        {
            UnityEngine.Object.Destroy(goArrow);
            goArrow = null;
        };

        onTutorFinish += () =>
        {
            for (int i = 0; i < UIs.Count; i++)
            {
                UIs[i].OnReleaseWithDestroy();
            }
            UIs.Clear();
        };

        IncludeStatus(TutorStatus.eTutorTraining);
    }

    private void OnWakeUpZombie(ZombiePropertyCache zpc)
    {
        if (HasStatus(TutorStatus.eTutorFinish))
        {
            return;
        }

        if(zombieType != zpc.pty.zombieType)
        {
            return;
        }

        GameObject obj = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteKick.gameObject);
        obj.SetActive(true);
        UIFollower UI = obj.AddComponent<UIFollower>();
        // No hero distance is passed here; the sprite starts hidden and is shown only by
        // OnChangedZombieAIState.
        UI.Ready(zpc.boneHeadTr, null, 0);
        UI.SetSearchKey(zpc.gameObject.GetInstanceID());
        UI.goSprite.SetActive(false);
        
        zpc.onDie += OnDieZombie;
        // AI state changes drive the marker's visibility for as long as the marker holds these
        // subscriptions.
        zpc.ai.onChangedBaseState += OnChangedZombieAIState;
        UI.onRelease += () => 
        {
            zpc.onDie -= OnDieZombie;
            zpc.ai.onChangedBaseState -= OnChangedZombieAIState;
        };

        UIs.Add(UI);
    }

    private void OnDieZombie(ZombiePropertyCache zpc)
    {
        var searchKey = zpc.gameObject.GetInstanceID();
        DestroyUIFollow(UIs, searchKey);
    }

    /// <summary>
    /// Finds this zombie's marker by instance ID, and a zombie without one is ignored. The sprite
    /// is shown when the new base state is stateAttack and hidden for any other state.
    /// </summary>
    public void OnChangedZombieAIState(ZombiePropertyCache zpc, int changedState)
    {
        if(zombieType != zpc.pty.zombieType)
        {
            return;
        }

        UIFollower findFollower = null;
        int zombieInstanceID = zpc.gameObject.GetInstanceID();
        for (int i = 0; i < UIs.Count; i++)
        {
            if (zombieInstanceID != UIs[i].searchKey)
            {
                continue;
            }
            
            findFollower = UIs[i];
            break;
        }
        if (null == findFollower)
        {
            return;
        }

        if (ZombieAIBase.stateAttack == changedState)
        {
            if (false == findFollower.goSprite.activeSelf)
            {
                findFollower.goSprite.SetActive(true);
            }
        }
        else if (findFollower.goSprite.activeSelf)
        {
            findFollower.goSprite.SetActive(false);
        }
    }

    private void OnKickResult(GameEnums target, GameObject goTarget)
    {
        if(HasStatus(TutorStatus.eTutorFinish))
        {
            return;
        }

        if(target != zombieType)
        {
            return;
        }

        ZombiePropertyCache zpc = goTarget.GetComponent<ZombiePropertyCache>();
        // A kick counts only while the kicked zombie's base AI state is stateAttack; kicks at
        // other times are ignored.
        if(ZombieAIBase.stateAttack != zpc.ai.baseLayerState)
        {
            return;
        }
        kickCurrentCount++;
    }

    public override void Update()
    {
        if (kickCount <= kickCurrentCount)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if (null != onTutorFinish)
            {
                onTutorFinish();
            }
        }
        else if (null != goArrow)
        {
            // The arrow shows only while some matching zombie is attacking, because only then is a
            // marker sprite active.
            ViewOrHide(UIs, goArrow);
        }
    }
}

/// <summary>
/// Counts manual reloads. Hint sprites over the hero's head and at reloadPoint appear after the
/// hero fires and hide after a reload.
/// </summary>
public class ReloadTutor : Tutor
{
    public int reloadCount { get; private set; }
    public int reloadCurrentCount { get; private set; }
    public event Action onTutorFinish = () => { };

    GameObject goFollower;
    GameObject goArrow;

    public override void Ready()
    {
        Dictionary<string, object> dic = JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);        
        // count defaults to 0, which finishes the step on the first Update.
        reloadCount = GHelper.DicToObject<int>(dic, "count", 0);
        reloadCurrentCount = 0;

        Singleton<GameMgr>.Instance.heroPropertyCache.onFire += OnFire;
        Singleton<GameMgr>.Instance.heroPropertyCache.holster.onReload += OnReload;
        Singleton<GameMgr>.Instance.heroPropertyCache.holster.onSwap += OnSwap;
        onTutorFinish += () =>
        {
            Singleton<GameMgr>.Instance.heroPropertyCache.onFire -= OnFire;
            Singleton<GameMgr>.Instance.heroPropertyCache.holster.onReload -= OnReload;
            Singleton<GameMgr>.Instance.heroPropertyCache.holster.onSwap -= OnSwap;
        };

        IncludeStatus(TutorStatus.eTutorTraining);
    }

    private void OnFire(HeroPropertyCache hpc)
    {
        if (HasStatus(TutorStatus.eTutorFinish))
        {
            return;
        }

        // The UI is built lazily on the first shot, so its cleanup handlers join onTutorFinish
        // only then; finishing before any shot runs just the unsubscribe handler.
        if(null == goFollower)
        {
            goFollower = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteReload.gameObject);
            goFollower.SetActive(true);
            UIFollower follower = goFollower.AddComponent<UIFollower>();
            follower.Ready(Singleton<GameMgr>.Instance.heroPropertyCache.boneHeadTr, null, 0);
            
            onTutorFinish += () =>
            {
                UnityEngine.Object.Destroy(goFollower);
                goFollower = null;
            };

            goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);
            goArrow.SetActive(true);
            goArrow.transform.position = tutorMgr.kit.reloadPoint.position;

            onTutorFinish += () =>
            {
                UnityEngine.Object.Destroy(goArrow);
                goArrow = null;
            };
        }

        TutorUIActive(true);
    }

    void TutorUIActive(bool isActive)
    {
        // The null checks cover calls from OnReload and OnSwap before the first shot has created
        // the UI.
        if(null != goFollower && isActive != goFollower.activeSelf)
        {
            goFollower.SetActive(isActive);
        }

        if (null != goArrow && isActive != goArrow.activeSelf)
        {
            goArrow.SetActive(isActive);
        }
    }

    private void OnReload(RngWpn thatRngWpn, bool isAuto)
    {
        // Automatic reloads hide the hint but do not count toward the goal.
        if (false == isAuto)
        {
            reloadCurrentCount++;
        }
        TutorUIActive(false);
    }

    private void OnSwap(Holster holster, HolsterCase[] holsterCase)
    {
        // After a swap, the hint tracks the new weapon's magazine: 12 of 30 rounds shows it, and a
        // full 30 of 30 hides it.
        if(holster.curRngWpn.magRemainAmmo < holster.curRngWpn.maxMagAmmo)
        {
            TutorUIActive(true);
        }
        else
        {
            TutorUIActive(false);
        }
    }

    public override void Update()
    {
        if(reloadCount <= reloadCurrentCount)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if(null != onTutorFinish)
            {
                onTutorFinish();
            }
        }
    }
}
