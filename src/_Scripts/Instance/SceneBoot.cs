/*
 * Boot scene driver. Awake keeps the screen on and spawns a persistent boot UI. Start then waits
 * for manager setup, deletes the OBB files listed in GCVs.obbVersions and applies the saved
 * resolution. It then begins an asynchronous load of the next scene, with the boot UI showing
 * progress. The boot UI is destroyed only in the load's completion callback, which also logs how
 * long the load took.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using DG.Tweening;


public class SceneBoot : MonoBehaviour {

    public GameObject prefabBootUI;
    GameObject goBootUI;
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // DontDestroyOnLoad keeps the boot UI alive across the scene switch so it can show load
        // progress; the completion callback below destroys it.
        goBootUI = GameObject.Instantiate(prefabBootUI);
        GameObject.DontDestroyOnLoad(goBootUI);
        UIBoot4 uiBoot = goBootUI.GetComponentInChildren<UIBoot4>();
        uiBoot.Ready();
	}

    IEnumerator Start()
    {
        yield return StartCoroutine(NextScene());
    }

    /// <summary>
    /// Deletes the main OBB file for every listed version that resolves to a non-empty path; any
    /// exception is swallowed, so boot continues whatever happens.
    /// </summary>
    void CheckOBB()
    {
        try
        {
            for(int i = 0; i < GCVs.obbVersions.Length; ++i)
            {
                var obbPath = GooglePlayDownloader.GetMainObbPathByObbVersion(GCVs.obbVersions[i]);
                if (!string.IsNullOrEmpty(obbPath))
                    File.Delete(obbPath);
            }
        }
        catch(Exception)
        {

        }
    }

    IEnumerator NextScene()
    {
        // Managers must exist before savedData is read for the resolution below.
        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeMgrs());
        CheckOBB();
        var savedRes = Singleton<GameMgr>.Instance.savedData.resolution;
        Screen.SetResolution(savedRes.width, savedRes.height, true);
        
        UIBoot4 bootCanvas = goBootUI.GetComponentInChildren<UIBoot4>();
        // The start stamp is taken just before loading begins; the callback subtracts it from a
        // second stamp and scales the difference by 1000 before logging, so a difference of 3 is
        // reported as 3000.
        long beginTime = GHelper.GetUnixTimestampWithUtc();
        var loader = SceneLoader.Loader().SetSceneName("Scene_Ep3_Fix").SetSceneMode(SceneLoadMode.eSceneLogo).SetHideSkullAnim(true).OnProgress(bootCanvas.OnProgress).OnComplete(
            () => { 
                GameObject.Destroy(goBootUI);
                var deviceModel = SystemInfo.deviceModel;
                // A null or empty model becomes an empty string so the timing log never receives
                // null.
                if (string.IsNullOrEmpty(deviceModel))
                    deviceModel = string.Empty;

                var diffTime = (GHelper.GetUnixTimestampWithUtc() - beginTime);
                Singleton<GameMgr>.Instance.gaMgr.LogTiming("LoadScene", diffTime * 1000L, "BootToMain", deviceModel);
            });
        SceneLoader.AsyncLoadScene(loader);
    }

    IEnumerator StartOnAndroid()
    {
        if(!GooglePlayDownloader.RunningOnAndroid())
            yield break;

        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        if(null == expPath)
            yield break;

        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if(null == mainPath)
        {
            GooglePlayDownloader.FetchOBB();
            // Polls once a second until the main OBB path appears, and only then starts the next
            // scene.
            do
            {
                // Fetch 시작한 이후 폰을 강제 종료 -> mainPath 영원히 못 얻어옴.. 다음 재실행시 실행.
                yield return new WaitForSeconds(1.0f);
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            } while (null == mainPath);
        }

        StartCoroutine(NextScene());
    }
}
