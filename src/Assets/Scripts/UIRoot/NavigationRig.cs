/*
 * Back-navigation stack for UI screens, driven by the hardware Escape key. Each entry has a key,
 * an onBack action and an onCome action. Escape pops the top entry. The popped entry's onBack runs
 * if it has one; otherwise the new top's onCome runs. Escape handling stops while the lock count
 * is above zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NavigationRig : MonoBehaviour
{
    class Entry
    {
        public int key;
        public Action onBack;
        public Action onCome;
    }

    readonly List<Entry> _entries = new List<Entry>();
    /// <summary>
    /// A counter rather than a flag, so nested locks each need their own unlock.
    /// </summary>
    int _hwKeyLockCount;

    void Update()
    {
        if (0 < _hwKeyLockCount)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }

    public void Reset()
    {
        _entries.Clear();
    }

    public void Push(int key, Action onBack, Action onCome)
    {
        // Pushing a key that is already present drops it and every entry above it first. For
        // example, stack A,B,C then push B gives A,B with a new B.
        int index = _entries.FindIndex(entry => entry.key == key);
        if (0 <= index)
        {
            _entries.RemoveRange(index, _entries.Count - index);
        }

        _entries.Add(new Entry { key = key, onBack = onBack, onCome = onCome });
    }

    public void LockHWKey()
    {
        _hwKeyLockCount++;
    }

    public void UnlockHWKey()
    {
        _hwKeyLockCount--;
    }

    void Back()
    {
        if (0 == _entries.Count)
        {
            return;
        }

        Entry top = _entries[_entries.Count - 1];
        _entries.RemoveAt(_entries.Count - 1);

        // A popped entry with onBack handles the back itself, so the entry below it gets no
        // onCome.
        if (null != top.onBack)
        {
            top.onBack();
            return;
        }

        if (0 < _entries.Count && null != _entries[_entries.Count - 1].onCome)
        {
            _entries[_entries.Count - 1].onCome();
        }
    }
}
