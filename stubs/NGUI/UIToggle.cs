// Stand-in for NGUI's UIToggle: an on/off state toggled by clicks, exclusive within its group, reporting changes through onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool _value;
    bool _initialized;

    public bool value
    {
        get
        {
            Init();
            return _value;
        }
        set { Set(value); }
    }

    void Init()
    {
        if (!_initialized)
        {
            _initialized = true;
            _value = startsActive;
        }
    }

    void Awake()
    {
        Init();
    }

    void OnClick()
    {
        if (!enabled || (group != 0 && value && !optionCanBeNone))
        {
            return;
        }
        value = !value;
    }

    public void Set(bool state)
    {
        Init();
        if (_value == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle other in GroupMembers())
            {
                if (other != this && other.value)
                {
                    other.Set(false);
                }
            }
        }
        _value = state;
        UIToggle previous = current;
        current = this;
        try
        {
            foreach (UIToggledObjects shown in GetComponents<UIToggledObjects>())
            {
                shown.Apply(state);
            }
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }

    List<UIToggle> GroupMembers()
    {
        var list = new List<UIToggle>();
        foreach (GameObject root in Engine.Roots())
        {
            foreach (UIToggle t in root.GetComponentsInChildren<UIToggle>(true))
            {
                if (t.group == group)
                {
                    list.Add(t);
                }
            }
        }
        return list;
    }
}
