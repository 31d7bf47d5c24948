// Stand-in for NGUI's UIEventTrigger: runs its delegate lists on the OnPress, OnClick, OnDragOver and OnDragOut messages.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDragOver = new List<EventDelegate>();
    public List<EventDelegate> onDragOut = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        Fire(pressed ? onPress : onRelease);
    }

    void OnClick()
    {
        Fire(onClick);
    }

    void OnDragOver()
    {
        Fire(onDragOver);
    }

    void OnDragOut()
    {
        Fire(onDragOut);
    }

    void Fire(List<EventDelegate> list)
    {
        // Runs even when another trigger is already firing or the collider is off; NGUI skips both
        // cases.
        UIEventTrigger previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = previous;
        }
    }
}
