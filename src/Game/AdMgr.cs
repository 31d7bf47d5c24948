/*
 * C# side of an Android ad plugin, reached through a Java singleton that receives this object's
 * name at init. Banner calls are passed straight through. Interstitials need a prior load and are
 * shown on every third request at most. A reward video can be shown only once per load, and its
 * result arrives through a private string handler that loads the next video. The private handlers
 * set the loaded flags that the show methods check.
 */
using System;
using UnityEngine;

public class AdMgr : MonoBehaviour
{
    const string pluginClassName = "com.evsatia.helper.UnityAdHelper";
    /// <summary>
    /// Number of passes needed between interstitials.
    /// </summary>
    const int interstitialTerm = 3;

    AndroidJavaObject _plugin;
    bool _isInterstitialLoaded;
    bool _isRewardVideoLoaded;
    int _passCount;
    Action<bool> _onRewardVideoClosed;

    void Awake()
    {
        using (AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName))
        {
            _plugin = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
        }
        // The plugin is told this object's name; a reward video load is started right away.
        _plugin.Call("init", gameObject.name);
        _plugin.Call("loadRewardVideo");
    }

    public void RequestMediumBanner()
    {
        _plugin.Call("requestBanner", "medium");
    }

    public void RequestBottomBanner()
    {
        _plugin.Call("requestBanner", "bottom");
    }

    public void DestroyMediumBanner()
    {
        _plugin.Call("destroyBanner", "medium");
    }

    public void ShowBottomBanner()
    {
        _plugin.Call("showBanner", "bottom");
    }

    public void HideBottomBanner()
    {
        _plugin.Call("hideBanner", "bottom");
    }

    /// <summary>
    /// Asks for a load only while none is ready, so a loaded ad is not requested twice.
    /// </summary>
    public void PreLoadForInterstitial()
    {
        if (!_isInterstitialLoaded)
        {
            _plugin.Call("loadInterstitial");
        }
    }

    public void IncreasePassCount()
    {
        ++_passCount;
    }

    /// <summary>
    /// Counts a pass first. Calls 1 and 2 return; call 3 shows the ad if it is loaded and resets
    /// the count. If the ad is not loaded, the count keeps growing and the first call after loading
    /// shows it.
    /// </summary>
    public void ShowInterstitialAd()
    {
        IncreasePassCount();
        if (interstitialTerm > _passCount || !_isInterstitialLoaded)
        {
            return;
        }

        _passCount = 0;
        _isInterstitialLoaded = false;
        _plugin.Call("showInterstitial");
    }

    /// <summary>
    /// Returns false when no video is ready. Otherwise the loaded flag is cleared, so a second call
    /// fails until the next load event.
    /// </summary>
    public bool ShowRewardVideo(Action<bool> callback)
    {
        if (!_isRewardVideoLoaded)
        {
            return false;
        }

        _isRewardVideoLoaded = false;
        _onRewardVideoClosed = callback;
        _plugin.Call("showRewardVideo");
        return true;
    }

    void OnInterstitialLoaded(string message)
    {
        _isInterstitialLoaded = true;
    }

    void OnRewardVideoLoaded(string message)
    {
        _isRewardVideoLoaded = true;
    }

    /// <summary>
    /// The callback is taken and cleared first, so it runs once. The next video is requested before
    /// it runs, and it gets true only for the string "1".
    /// </summary>
    void OnRewardVideoClosed(string rewarded)
    {
        Action<bool> callback = _onRewardVideoClosed;
        _onRewardVideoClosed = null;
        _plugin.Call("loadRewardVideo");

        if (null != callback)
        {
            callback("1" == rewarded);
        }
    }
}
