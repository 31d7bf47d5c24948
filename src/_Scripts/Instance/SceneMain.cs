/*
 * Main-scene setup coroutine. It creates managers, builds and readies the main UI, and spawns the
 * camera rig. It then picks a default stage if none is saved, requests banner ads and finally
 * tells the scene loader that loading has ended. Each yield waits for the previous step, so the UI
 * and camera exist before the loader finishes.
 */
using System.Collections;
using UnityEngine;


public class SceneMain : MonoBehaviour {

    UIRootMain4 main4;
    
    public IEnumerator Ready(SceneLoadMode mode)
    {
        // 여기서 불가피하게 생성 예외(GA) 사용.
		yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeMgrs());
        // 여기서 UI 생성 ANIMATION 관련된 콜백에서 에러가 발생하는 것은 UI 쪽에서 처리되어야 함.

		GameObject goUIRootMain = null;
		// MakeUI delivers the created object through the callback; goUIRootMain is read only after
		// this coroutine has returned.
		yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeUI("Prefabs/UI/UIRootMain4", (GameObject thatUIGo)=>{
			goUIRootMain = thatUIGo;
		}));

		main4 = goUIRootMain.GetComponent<UIRootMain4>();
        yield return StartCoroutine(main4.Ready(mode));

        GameObject prefabCameraMgr = null;
        yield return StartCoroutine(GameMgr.LoadResourceAsync("Prefabs/Zombies/CameraMan", (GameObject go)=>{
            prefabCameraMgr = go;
        }));

        GameObject goCameraMan = GameObject.Instantiate(prefabCameraMgr);
        goCameraMan.name = prefabCameraMgr.name;

        // A stage ID of zero or less means no stage has been chosen yet; the loop takes only the
        // first default stage, then breaks.
        if (0 >= Singleton<GameMgr>.Instance.savedData.currentStageID)
        {
            foreach (var stageID in Singleton<GameMgr>.Instance.dataMgr.conf.defaultStages)
            {
                Singleton<GameMgr>.Instance.savedData.SetCurrentStageID(stageID);
                break;
            }
        }

        // 광고.
        Singleton<GameMgr>.Instance.adMgr.RequestMediumBanner();
        Singleton<GameMgr>.Instance.adMgr.RequestBottomBanner();

        SceneLoader.AsyncLoadSceneEnd();
    }
}
