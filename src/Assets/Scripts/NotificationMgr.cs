/*
 * Keeps one Android local notification scheduled for when stamina will be full, updated on every
 * stamina change. Ready must run first: it creates the notifier, cancels any leftover
 * notification, subscribes, and fires a stamina event so the first schedule is set at once.
 * Nothing is sent unless the saved push flag is set.
 */
using UnityEngine;

public class NotificationMgr : MonoBehaviour {
    LocalNotifierImpl _impl = null;

    /// <summary>
    /// Set when a notification is sent and cleared on cancel. It lets the handler skip cancelling
    /// when nothing was scheduled.
    /// </summary>
    private bool hasStaminaFullNotification = false;

    public void Ready() {
        _impl = new LocalNotifierAndroid();
        _impl.CancelNotification(GCVs.NOTIID_WHEN_STAMINA_IS_FULL);
        Singleton<GameMgr>.Instance.savedData.onChangedStamina += OnStaminaFullNotification;
        Singleton<GameMgr>.Instance.savedData.OnChangedStamina();
    }

    public void SendNotification(int notiID, long delay, string title, string message) {
        // With push turned off, no notification is scheduled.
        if (!Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagPush)) {
            return;
        }
        hasStaminaFullNotification = true;
        _impl.SendNotification(notiID, delay, title, message, new Color32(), true, true, true, string.Empty);
    }
    public void CancelNotification(int notiID) {
        hasStaminaFullNotification = false;
        _impl.CancelNotification(notiID);
    }

    private void OnStaminaFullNotification(long stamina, long maxStamina) {
        if(null == Singleton<GameMgr>.Instance) {
            return;
        }
        
        long gap = maxStamina - stamina;
        // Time until full is the missing stamina times the per-point charge time. For example, 5
        // missing points times 720 gives 3600, so a notification is scheduled 3610 away; below
        // 3600 the pending one is cancelled instead.
        long chargeTime = gap * Singleton<GameMgr>.Instance.dataMgr.conf.staminaChargeTime;
        if (3600 > chargeTime) {
            if (hasStaminaFullNotification) {
                CancelNotification(GCVs.NOTIID_WHEN_STAMINA_IS_FULL);
            }
            return;
        }

        string title = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog("LocalNotiTitle1");
        string message = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog("LocalNotiMSG1");
        // The added 10 makes the notification fire a little after stamina should be full.
        SendNotification(GCVs.NOTIID_WHEN_STAMINA_IS_FULL, chargeTime + 10, title, message);
    }

    public void TestNotification(int delay) {
        string title = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog("LocalNotiTitle1");
        string message = Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog("LocalNotiMSG1");
        SendNotification(GCVs.NOTIID_WHEN_STAMINA_IS_FULL, delay, title, message);
    }

    /// <summary>
    /// Call after the push setting changes: turning it on reschedules from the current stamina, and
    /// turning it off cancels.
    /// </summary>
    public void Refresh() {
        if ( Singleton<GameMgr>.Instance.savedData.HasSavedStatus(SavedFlags.eSavedFlagPush) ) {
            Singleton<GameMgr>.Instance.savedData.OnChangedStamina();
        }
        else {
            CancelNotification(GCVs.NOTIID_WHEN_STAMINA_IS_FULL);
        }
    }
}
