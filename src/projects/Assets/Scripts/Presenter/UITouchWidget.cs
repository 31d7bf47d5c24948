/*
 * Turns a quick swipe into a weapon-swap command. A press records the real time. A release sends a
 * swap key press only if the touch lasted at most 1 s and moved at least 10 units. Ready must set
 * the hero cache before any release.
 */
using UnityEngine;
public class UITouchWidget : MonoBehaviour
{
    float pressedTime = 0f;
    HeroPropertyCache _hpc;
    public void Ready( HeroPropertyCache thatHpc )
    {
        _hpc = thatHpc;
    }

    public void OnTouchPress()
    {
        pressedTime = RealTime.time;
    }

    public void OnTouchRelease()
    {
        // Example: a press at 3.0 s and a release at 4.2 s gives 1.2 s, which is too long, so
        // nothing happens.
        if ( 1f < RealTime.time - pressedTime )
        {
            return;
        }

        // A drag of under 10 units counts as a tap and is ignored.
        if ( 10f > Vector2.Distance( Vector2.zero, UICamera.currentTouch.totalDelta ) )
        {
            return;
        }

        // Sending key down then key up in one call acts as a full press and release.
        _hpc.keyCommander.Polling( VKCode.eVKSwap, VKState.eKeyStateDown );
        _hpc.keyCommander.Polling( VKCode.eVKSwap, VKState.eKeyStateUp );
    }
}
