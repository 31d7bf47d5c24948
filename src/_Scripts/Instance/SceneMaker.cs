/*
 * Scene bootstrap component. On Start it takes the load mode from the active SceneLoader if one
 * exists, or from its own mode field otherwise. It then attaches the matching scene driver, starts
 * that driver's Ready coroutine and removes itself.
 */
using UnityEngine;

public class SceneMaker : MonoBehaviour {

    public SceneLoadMode mode;
    public string strTestStageID;

	// Use this for initialization
	void Start ()
    {
        if (null == SceneLoader.sInstance)
        {
            Ready(mode);
        }
        else
        {
            Ready(SceneLoader.sInstance.sceneLoadMode);
        }
	}

    public void Ready(SceneLoadMode thatMode)
    {
        // Logo, title and main modes all use the main-scene driver; any other unlisted mode
        // attaches nothing, yet the maker still removes itself.
        switch (thatMode)
        {
            case SceneLoadMode.eSceneLogo:
            case SceneLoadMode.eSceneTitle:
            case SceneLoadMode.eSceneMain:
            {
                    SceneMain sceneMainThis = this.gameObject.AddComponent<SceneMain>();
                    sceneMainThis.StartCoroutine(sceneMainThis.Ready(thatMode));
                    break;
            }
            case SceneLoadMode.eScenePlay:
            {
                    // Empty or unparsable text leaves the test stage ID at 0.
                    int testID = 0;
                    int.TryParse(strTestStageID, out testID);
                    ScenePlay scenePlay = this.gameObject.AddComponent<ScenePlay>();
                    scenePlay.StartCoroutine(scenePlay.Ready(testID));
                    break;
                }
            default:
                break;
        }
        // The driver coroutine runs on the newly added component, so it keeps running after this
        // maker is disabled and destroyed.
        this.enabled = false;
        GameObject.Destroy(this);
    }

}
