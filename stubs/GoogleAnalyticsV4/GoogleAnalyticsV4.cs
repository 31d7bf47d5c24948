// Stand-in for the GoogleAnalyticsV4 component: hits are logged with Debug.Log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode
    {
        ERROR,
        WARNING,
        INFO,
        VERBOSE
    }

    public class Hit
    {
        public string kind;
        public string category;
        public string action;
        public string label;
        public long value;

        public override string ToString()
        {
            return kind + " " + category + "/" + action + "/" + label + "/" + value;
        }
    }

    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;
    public DebugMode logLevel;
    public bool UncaughtExceptionReporting;
    public bool sendLaunchEvent;
    public bool enableAdId;

    /// <summary>
    /// Hits are only written to the Unity log; the real component sends them to Google Analytics.
    /// </summary>
    void Record(string kind, string category, string action, string label, long value)
    {
        var hit = new Hit { kind = kind, category = category, action = action, label = label, value = value };
        Debug.Log("GA: " + hit);
    }

    /// <summary>
    /// Does nothing here; the real component attaches this ID to later hits.
    /// </summary>
    public void SetUserIDOverride(string userID)
    {
    }

    public void Ready()
    {
        Debug.Log("GA: ready (" + androidTrackingCode + ", " + productName + " " + bundleVersion + ")");
    }

    public void StartSession()
    {
        Record("session", "start", "", "", 0);
    }

    public void StopSession()
    {
        Record("session", "stop", "", "", 0);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Record("event", eventCategory, eventAction, eventLabel, value);
    }

    public void LogScreen(string title)
    {
        Record("screen", title, "", "", 0);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Record("timing", timingCategory, timingName, timingLabel, timingInterval);
    }
}
