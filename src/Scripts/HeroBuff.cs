/*
 * Keeps a hero's active buffs. ApplyBuff merges a new buff into a stored one of the same type, or
 * applies and stores it. FixedUpdate ticks each buff and removes those that are both disabled and
 * disposable, and GetBuff finds one by type. Buff is the base class whose virtual hooks subclasses
 * override for applying, ticking, merging and disposal.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HeroBuff : MonoBehaviour
{
    private HeroPropertyCache _hpc;
    private List<Buff> _buffs = new List<Buff>();

    public event Action<Buff> onAdded = (Buff a) => { };

    void Awake()
    {
        _hpc = GetComponent<HeroPropertyCache>();
    }

    public void ApplyBuff(Buff thatBuff)
    {
        // A stored buff of the same type absorbs the new one through Overlap; the new one is never
        // applied.
        var index = _buffs.FindIndex((Buff thisBuff) => thisBuff.e == thatBuff.e);
        if (0 <= index)
        {
            _buffs[index].Overlap(thatBuff);
        }
        else
        {
            thatBuff.Apply(_hpc);
            // A buff that is disabled right after Apply is not stored, and onAdded is not raised.
            if (thatBuff.enable)
            {
                _buffs.Add(thatBuff);
                if (null != onAdded)
                {
                    onAdded(thatBuff);
                }
            }
        }
    }

    public void FixedUpdate()
    {
        int i = 0;
        // The index advances only when the buff stays, so a removal does not skip the next buff.
        // Disabled non-disposable buffs remain until Reset.
        while (i < _buffs.Count)
        {
            var buff = _buffs[i];
            buff.Update(Time.fixedDeltaTime);
            if (false == buff.enable && buff.disposable)
            {
                _buffs.RemoveAt(i);
                buff.OnRemoved();
            }
            else
            {
                ++i;
            }
        }
    }

    public T GetBuff<T>(HeroBuffTypes thatE) where T : Buff
    {
        var index = _buffs.FindIndex((Buff thisBuff) => thisBuff.e == thatE);
        if (0 <= index)
        {
            // Null when no buff has that type or the stored buff is not a T.
            return _buffs[index] as T;
        }
        return null;
    }

    public void ForEach(Action<Buff> action)
    {
        for (int i = 0; i < _buffs.Count; i++)
        {
            action(_buffs[i]);
        }
    }
}

public abstract class Buff
{
    public HeroBuffTypes e { get; protected set; }
    public bool enable { get; protected set; }

    public event Action<Buff> onChanged = (Buff a) => { };
    public event Action<Buff> onReseted = (Buff a) => { };
    public event Action<Buff> onRemoved = (Buff a) => { };

    protected Buff()
    {
    }

    public void OnChanged()
    {
        if (null != onChanged)
        {
            onChanged(this);
        }
    }

    public virtual void Reset()
    {
        this.enable = true;
        if (null != onReseted)
        {
            onReseted(this);
        }
    }

    public void OnRemoved()
    {
        if (null != onRemoved)
        {
            onRemoved(this);
        }
    }

    /// <summary>
    /// False by default, so a disabled buff stays in the list until it is reset.
    /// </summary>
    public virtual bool disposable
    {
        get
        {
            return false;
        }
    }

    public virtual void Update(float deltaTime)
    {
    }

    public virtual void Apply(HeroPropertyCache hpc)
    {
    }

    public virtual void Overlap(Buff thatBuff)
    {
    }
}
