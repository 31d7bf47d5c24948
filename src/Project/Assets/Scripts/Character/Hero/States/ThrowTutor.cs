/*
 * Tutorial step that teaches throwing. It counts the hero's throws, marks each active or newly
 * woken zombie with a follower sprite, and shows a pointing arrow once the hero has moved far
 * enough right. Ready reads "right", "dist" and "count", subscribes to the hero's throw event and
 * the stage's wake event, and adds markers for zombies that are already awake. Update waits for
 * the hero to pass pointX and then spawns the arrow. After that it toggles the markers against the
 * arrow each frame until the throw count is met, then flags completion and runs the teardown
 * chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThrowTutor : Tutor
{
    public int throwCount
    {
        get; private set;
    }

    public int throwCurrentCount
    {
        get; private set;
    }

    /// <summary>
    /// Absolute world X that the hero must pass before the arrow appears; it is fixed when Ready
    /// runs.
    /// </summary>
    public float pointX
    {
        get; private set;
    }

    public Transform pivotTr
    {
        get; private set;
    }

    /// <summary>
    /// Follow distance given to each marker; only a positive value also passes the hero transform.
    /// </summary>
    public float dist
    {
        get; private set;
    }

    public GameObject goArrow;

    public event System.Action onTutorFinish = delegate () { };
    
    /// <summary>
    /// Live markers, one for each tracked zombie, each tagged with that zombie's instance ID.
    /// </summary>
    List<UIFollower> UIs = new List<UIFollower>();

    public override void Ready()
    {
        Dictionary<string, object> dicTutorArg = fastJSON.JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);

        this.pivotTr = Singleton<GameMgr>.Instance.heroPropertyCache.transform;
        // The "right" offset is added to the hero's starting X: a hero at 3 with right 5 gives
        // pointX 8.
        this.pointX = GHelper.DicToObject<float>(dicTutorArg, "right", 0f) + pivotTr.position.x;
        this.dist = GHelper.DicToObject<float>(dicTutorArg, "dist", 0f);
        // No one is added here, so a missing "count" gives 0, which is met as soon as the arrow
        // exists.
        this.throwCount = GHelper.DicToObject<int>(dicTutorArg, "count", 0);
        this.throwCurrentCount = 0;

        Singleton<GameMgr>.Instance.heroPropertyCache.onThrow += OnThrow;
        this.onTutorFinish += () => Singleton<GameMgr>.Instance.heroPropertyCache.onThrow -= OnThrow;

        Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie += this.OnWakeUpZombie;
        this.onTutorFinish += () => Singleton<GameMgr>.Instance.stageMgr.onWakeUpZombie -= this.OnWakeUpZombie;

        List<ZombiePropertyCache> activeZombies = Singleton<GameMgr>.Instance.stageMgr.activeZombies;
        // Zombies that are already awake never raise onWakeUpZombie, so their markers are created
        // here.
        for (int i = 0; i < activeZombies.Count; ++i)
        {
            this.OnWakeUpZombie(activeZombies[i]);
        }

        this.onTutorFinish += () =>
        {
            for (int i = 0; i < UIs.Count; i++)
            {
                UIs[i].OnReleaseWithDestroy();
            }

            UIs.Clear();
        };

        this.IncludeStatus(TutorStatus.eTutorTraining);
    }

    public void OnWakeUpZombie(ZombiePropertyCache zpc)
    {
        // After finish no new markers are made, because the teardown has already cleared UIs.
        if (HasStatus(TutorStatus.eTutorFinish)) return;

        GameObject go = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteThrow.gameObject);
        go.SetActive(true);
        UIFollower uiFollower = go.AddComponent<UIFollower>();

        uiFollower.Ready(zpc.boneHeadTr, 0 < dist ? Singleton<GameMgr>.Instance.heroPropertyCache.transform : null, dist);
        // The instance ID becomes the search key that OnDieZombie passes when the zombie dies.
        uiFollower.SetSearchKey(zpc.gameObject.GetInstanceID());
        uiFollower.goSprite.SetActive(false);

        zpc.onDie += OnDieZombie;
        // Releasing the marker detaches its death handler, so that zombie no longer calls back
        // after teardown.
        uiFollower.onRelease += () => { zpc.onDie -= OnDieZombie; };

        UIs.Add(uiFollower);
    }

    void OnDieZombie(ZombiePropertyCache zpc)
    {
        int key = zpc.gameObject.GetInstanceID();
        DestroyUIFollow(UIs, key);
    }

    public void OnThrow(HeroPropertyCache hpc)
    {
        throwCurrentCount++;
    }
    
    public override void Update()
    {
        // Completion is checked only after the arrow exists; throws made before that still count
        // toward the total.
        if (null != goArrow && throwCount <= throwCurrentCount)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if (null != onTutorFinish)
            {
                onTutorFinish.Invoke();
            }

            return;
        }
        else
        {
            if (null == goArrow)
            {
                // The arrow appears once the hero's current X is past pointX; until then Update
                // returns without touching the markers.
                if (this.pointX < pivotTr.position.x)
                {
                    goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);
                    goArrow.SetActive(true);
                    goArrow.transform.position = tutorMgr.kit.throwPoint.position;

                    this.onTutorFinish += () =>
                    {
                        GameObject.Destroy(goArrow);
                        goArrow = null;
                    };
                }

                return;
            }

            Tutor.ViewOrHide(UIs, goArrow);
        }
    }
}
