/*
 * Shows a reload progress bar floating above trPivot for the weapon in hand. OnSwap records the
 * current weapon and resumes the bar if that weapon is mid-reload. OnReload ignores weapons other
 * than the current one and restarts the coroutine. The coroutine moves the bar with the pivot
 * until the weapon's reloadTime reaches 0.
 */
using UnityEngine;
using System.Collections;

public class UIReloadBar : MonoBehaviour
{
    public Transform trPivot;
    public UIProgressBar barReload;

    public RngWpn currentRangeWeapon;

    /// <summary>
    /// World-space offset that lifts the bar slightly above the pivot.
    /// </summary>
    Vector3 adjustPos = new Vector3( 0f, 0.3f, 0f );
    public Coroutine reloadCoroutine;

    void Start()
    {
        barReload.gameObject.SetActive(false);
    }
    public void OnSwap(Holster holster, HolsterCase[] cases)
    {
        currentRangeWeapon = holster.curRngWpn;

        if (0 < holster.curRngWpn.reloadTime)
        {
            OnReload(holster.curRngWpn, false);
        }
        else
        {
            barReload.gameObject.SetActive(false);
        }
    }
	public void OnReload( RngWpn rngWpn, bool isAuto )
    {
        // Reload events from weapons that are not in hand are dropped.
        if (currentRangeWeapon != rngWpn)
        {
            return;
        }

        if (null == trPivot)
        {
            return;
        }

        barReload.gameObject.SetActive(true);

        // Restarting the coroutine keeps a single coroutine writing to the bar.
        if (null != reloadCoroutine)
        {
            StopCoroutine(reloadCoroutine);
        }
        reloadCoroutine = StartCoroutine( CoroutineReloadBar( rngWpn ) );
    }

    IEnumerator CoroutineReloadBar( RngWpn rngWpn )
    {
        float maxValue = rngWpn.totalReloadTime;
        float continueValue = rngWpn.continueReloadTime;

        // Example: totalReloadTime 2 and continueReloadTime 1.5 start the bar at 0.25. The value
        // rises to 1 as continueValue counts down to 0.
        barReload.value = 1 - continueValue / maxValue;
        // The loop exits when the weapon reports no reload time left, not when the bar reaches 1.
        while( 0 <= barReload.value && 0 < rngWpn.reloadTime )
        {
            continueValue -= Time.deltaTime;
            barReload.transform.position = GHelper.ConvertWorldPointToUIWorldPoint(trPivot.position + adjustPos);

            barReload.value = 1 - continueValue / maxValue;

            yield return new WaitForEndOfFrame();
        }

        barReload.gameObject.SetActive(false);
        reloadCoroutine = null;
    }
}
