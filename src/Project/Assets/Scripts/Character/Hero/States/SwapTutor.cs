/*
 * Tutorial step that waits for the hero to swap holster weapons a set number of times. Ready reads
 * the required count from the tutor's JSON arguments and hooks the holster's swap event. It also
 * spawns a swap icon that follows the hero's head and an arrow at the kit's swap point, and each
 * setup step registers its own teardown on onTutorFinish. OnSwap only counts swaps. Update
 * compares the count with the target, and once it is reached it marks the tutor finished and runs
 * the teardown chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwapTutor : Tutor
{
    GameObject goArrow;
    GameObject goFollower;

    public int swapCount
    {
        get; private set;
    }

    public int swapCurrentCount
    {
        get; private set;
    }

    /// <summary>
    /// Starts as an empty delegate, so Invoke works even before Ready adds the unsubscribe and
    /// destroy steps.
    /// </summary>
    public System.Action onTutorFinish = delegate () { };

    /// <summary>
    /// Returns true only when every holster case has a left entry; an empty case array also gives
    /// true.
    /// </summary>
    public static bool IsCreation()
    {
        HolsterCase[] holsterCases = Singleton<GameMgr>.Instance.heroPropertyCache.holster.cases;

        for (int i = 0; i < holsterCases.Length; i++)
        {
            if (null == holsterCases[i].left) return false;
        }

        return true;
    }

    public override void Ready()
    {
        Dictionary<string, object> dicTutorArg = fastJSON.JSON.ToObject<Dictionary<string, object>>(tutorData.jsonArgs);
        // One more swap than the configured count is required: with "count" 2 the hero must swap
        // three times, and a missing key gives 0 + 1 = 1.
        this.swapCount = GHelper.DicToObject<int>(dicTutorArg, "count", 0) + 1;
        this.swapCurrentCount = 0;

        Singleton<GameMgr>.Instance.heroPropertyCache.holster.onSwap += this.OnSwap;
        // Unsubscribing on finish stops the holster from calling OnSwap after the tutor ends.
        this.onTutorFinish += () => Singleton<GameMgr>.Instance.heroPropertyCache.holster.onSwap -= this.OnSwap;

        goFollower = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteSwap.gameObject);
        goFollower.SetActive(true);
        UIFollower uiFollower = goFollower.AddComponent<UIFollower>();
        uiFollower.Ready(Singleton<GameMgr>.Instance.heroPropertyCache.boneHeadTr, null, 0);
        this.onTutorFinish += () =>
        {
            GameObject.Destroy(goFollower);
            goFollower = null;
        };

        goArrow = NGUITools.AddChild(tutorMgr.kit.rootTr.gameObject, tutorMgr.kit.spriteArrow.gameObject);
        goArrow.SetActive(true);
        goArrow.transform.position = tutorMgr.kit.swapPoint.position;

        this.onTutorFinish += () =>
        {
            GameObject.Destroy(goArrow);
            goArrow = null;
        };

        this.IncludeStatus(TutorStatus.eTutorTraining);
    }

    void OnSwap(Holster holster, HolsterCase[] holsterCase)
    {
        this.swapCurrentCount++;
    }

    public override void Update()
    {
        // Once swapCurrentCount reaches swapCount this stays true, because nothing lowers the
        // counter.
        if (swapCount <= swapCurrentCount)
        {
            IncludeStatus(TutorStatus.eTutorFinish);

            if (null != onTutorFinish)
            {
                onTutorFinish.Invoke();
            }
        }
    }
}
