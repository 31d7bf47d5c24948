/*
 * Platform contract for scheduling a local notification under an id and cancelling it by that same
 * id.
 */
using UnityEngine;

public abstract class LocalNotifierImpl
{
    public abstract void SendNotification(int id, long delaySec, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon);
    public abstract void CancelNotification(int id);
}
