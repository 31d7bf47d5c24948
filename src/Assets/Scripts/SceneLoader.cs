/*
 * Runs one scene transition at a time behind a loading panel. Loader creates a GameObject carrying
 * this component, the Set and On methods configure it in chained calls, and AsyncLoadScene
 * registers it as sInstance and starts Build: managers and the loading UI are made, the panel
 * fades, then the "Loading" scene and the target scene load in turn. The transition ends only when
 * AsyncLoadSceneEnd calls End, which restores time scale and music, runs onComplete, fades the
 * panel back and destroys the UI and the loader.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class SceneLoader : MonoBehaviour {
    /// <summary>
    /// No-op defaults, which stay non-null because OnProgress and OnComplete ignore null arguments.
    /// </summary>
    System.Action onComplete = () => { };
    System.Action<float> onProgress = (float a) => { };

    float fadeTime = 1.5F;
    string sceneName, bgmName;
    bool isViewProgressTip, isHideSkullAnim;

    public static SceneLoader sInstance { get; private set; }
    /// <summary>
    /// True from AsyncLoadScene until OnCompleteLoading clears sInstance.
    /// </summary>
    public static bool isLoading { get { return null != sInstance; } }

    public SceneLoadMode sceneLoadMode { get; private set; }

    // keep the screen from going to sleep while loading
    public void OnEnable() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void OnDisable() {
        // Restores the device sleep setting once the loader is disabled or destroyed.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }


    /// <summary>
    /// One shared time-scale tween; each TweenSlowMotion call kills a running one, so two tweens
    /// never write Time.timeScale at once.
    /// </summary>
    static Tweener timeTweener;
    static void KillTimeScale() {
        if (timeTweener != null && !timeTweener.IsComplete()) {
            timeTweener.Kill();
            timeTweener = null;
        }
    }
    public static void TweenSlowMotion(float begin, float end, float duration) {
        KillTimeScale();
        // SetUpdate(true) runs the tween on unscaled time, so a low begin value cannot slow its
        // own progress; with InExpo, 0.25 to 1 over 3 seconds stays near 0.25 most of the time and
        // rises at the end.
        timeTweener = DOTween.To(delta => {
            UnityEngine.Time.timeScale = delta;
        }, begin, end, duration).SetUpdate(true).SetEase(Ease.InExpo);
    }

    

    public static SceneLoader Loader() {
        return new GameObject() {
            name = typeof(SceneLoader).Name,
            transform = {
                position = Vector3.zero,
                rotation =  Quaternion.identity
            }    
        }.AddComponent<SceneLoader>();
    }

    public SceneLoader SetSceneName(string thatSceneName) {
        this.sceneName = thatSceneName;
        return this;
    }
    public SceneLoader SetSceneMode(SceneLoadMode thatSceneMode) {
        this.sceneLoadMode = thatSceneMode;
        return this;
    }
    public SceneLoader SetViewProgressTip(bool isView) {
        this.isViewProgressTip = isView;
        return this;
    }
    public SceneLoader SetHideSkullAnim(bool isHide) {
        this.isHideSkullAnim = isHide;
        return this;
    }
    public SceneLoader SetBGM(string thatBgmName) {
        this.bgmName = thatBgmName;
        return this;
    }
    public SceneLoader SetFadeTime(float thatFadeTime) {
        this.fadeTime = thatFadeTime;
        return this;
    }
    public SceneLoader OnProgress(System.Action<float> thatOnProgress) {
        if (null != thatOnProgress) {
            this.onProgress = thatOnProgress;
        }
        return this;
    }
    public SceneLoader OnComplete(System.Action thatOnComplete) {
        if (null != thatOnComplete) {
            this.onComplete = thatOnComplete;
        }
        return this;
    }

    // ビルドシーケンス
    GameObject goUI = null;
    UILoadingPanel loadingPanel;

    IEnumerator Build() {
        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeMgrs());

        goUI = null;
        yield return StartCoroutine(Singleton<GameMgr>.Instance.MakeUI(
            "Prefabs/UI/UIRootLoading",
            thatGo => goUI = thatGo
        ));
        // The panel has to outlive both scene loads in OnLoadByCoroutine, so it is kept out of
        // scene unloading.
        DontDestroyOnLoad(goUI);
        loadingPanel = goUI.GetComponentInChildren<UILoadingPanel>();
        loadingPanel.Ready(this.isHideSkullAnim, this.isViewProgressTip);
        // Scene loading starts only after this fade has finished.
        loadingPanel.FadeOut(fadeTime, () => {
            StartCoroutine(OnLoadByCoroutine());
        });

        if (!string.IsNullOrEmpty(bgmName)) {
            Singleton<GameMgr>.Instance.soundMgr.FadeOutBGM(this.fadeTime);
        }
    }

    IEnumerator OnLoadByCoroutine() {
        loadingPanel.ViewProgressTip();

        // The "Loading" scene loads first without progress reports, then the target scene reports
        // through onProgress.
        yield return StartCoroutine(GameMgr.LoadSceneAsync("Loading", null));
        yield return StartCoroutine(GameMgr.LoadSceneAsync(this.sceneName, this.onProgress));

        Singleton<GameMgr>.Instance.soundMgr.ReleaseCloneSounds();
        Singleton<GameMgr>.Instance.soundMgr.StopEFXSound();
    }

    void End() {
        KillTimeScale();
        // Resets time scale to 1 in case a slow-motion tween was still running when loading ended.
        UnityEngine.Time.timeScale = 1.0F;
        if (bgmName != null && string.Empty != bgmName) {
            Singleton<GameMgr>.Instance.soundMgr.PlayBGM(this.bgmName);
            Singleton<GameMgr>.Instance.soundMgr.FadeInBGM(this.fadeTime * 2.0F);
        }
        if (null != onComplete) {
            onComplete();
        }
        loadingPanel.HideProgressTip();
        loadingPanel.FadeIn(this.fadeTime, this.OnCompleteLoading);

        System.GC.Collect();
    }

    void OnCompleteLoading() {
        goUI.SetActive(false);
        NGUITools.Destroy(goUI);
        goUI = null;

        // Clearing sInstance ends isLoading and lets the next AsyncLoadScene through.
        var go = SceneLoader.sInstance.gameObject;
        go.SetActive(false);
        Destroy(go);
        sInstance = null;
    }

    public static void AsyncLoadScene(SceneLoader loader) {
        // While a load is running, a new request is dropped and the given loader is left alive.
        if (null != sInstance) {
            return;
        }

        sInstance = loader;
        DontDestroyOnLoad(sInstance.gameObject);
        loader.StartCoroutine(loader.Build());
    }


    public static bool AsyncLoadSceneEnd() {
        // false means no load was running, so there was nothing to end.
        if (null == sInstance) {
            return false;
        }

        sInstance.End();
        return true;
    }
}
