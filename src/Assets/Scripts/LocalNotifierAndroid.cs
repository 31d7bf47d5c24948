/*
 * Schedules and cancels Android local notifications through static calls on a Java plugin class,
 * disposing the class reference after each call.
 */
using UnityEngine;

public class LocalNotifierAndroid : LocalNotifierImpl
{
    const string pluginClassName = "com.evsatia.helper.UnityLocalNotifier";

    public override void SendNotification(int id, long delaySec, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        // Packs the colour as ARGB, e.g. opaque red (a 255, r 255) gives 0xFFFF0000. With alpha
        // over 127 the int is negative but keeps those same bits.
        int argb = (bgColor.a << 24) | (bgColor.r << 16) | (bgColor.g << 8) | bgColor.b;
        using (AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName))
        {
            pluginClass.CallStatic("SetNotification", id, delaySec * 1000L, title, message, argb, sound, vibrate, lights, bigIcon, Application.bundleIdentifier);
        }
    }

    public override void CancelNotification(int id)
    {
        using (AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName))
        {
            pluginClass.CallStatic("CancelNotification", id);
        }
    }
}
