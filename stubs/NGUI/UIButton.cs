// Stand-in for NGUI's UIButton: a click (the OnClick message) runs its onClick delegates once, never re-entering itself.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string pressedSprite;

    [SerializeField]
    bool _isEnabled = true;
    bool _executing;

    public override bool isEnabled
    {
        // A stored flag here; NGUI instead checks whether the button's collider is enabled.
        get { return enabled && _isEnabled; }
        set { _isEnabled = value; }
    }

    protected virtual void OnClick()
    {
        if (_executing || !isEnabled)
        {
            return;
        }
        UIButton previous = current;
        current = this;
        _executing = true;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            _executing = false;
            current = previous;
        }
    }
}
