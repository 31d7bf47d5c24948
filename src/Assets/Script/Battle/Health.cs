/*
 * Tracks a unit's hit points, and Ready must run first. A hit is ignored while the unit is dead or
 * invincible. Otherwise onDamageForm listeners may add to its damage, health drops with a floor of
 * zero, and onChanged gets the negative amount. Each applied damage is logged with its time, so
 * GetDecHPRatePerSec can give the share of max health lost in the last second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Health : MonoBehaviour
{
    const float decHPWindow = 1f;

    public event Action<Health, int> onChanged = (Health a, int b) => { };
    public event Action onDie = () => { };
    public event Action<DamageForm> onDamageForm = (DamageForm a) => { };

    public int maxHealthAmt { get; private set; }
    public int healthAmt { get; private set; }
    public bool isDead { get; set; }
    public BeHitParams beHitParams { get; private set; }

    /// <summary>
    /// Counts unmatched Invincible calls, so each nested invincibility source needs its own
    /// NoInvincible.
    /// </summary>
    int _invincibleCount;
    readonly List<KeyValuePair<float, int>> _recentDamages = new List<KeyValuePair<float, int>>();

    public bool isInvincible
    {
        get { return 0 < _invincibleCount; }
        set
        {
            if (value)
            {
                Invincible();
            }
            else
            {
                NoInvincible();
            }
        }
    }

    public void Ready(int maxHealth)
    {
        maxHealthAmt = maxHealth;
        healthAmt = maxHealth;
        isDead = false;
        _invincibleCount = 0;
        _recentDamages.Clear();
        beHitParams = new BeHitParams();
    }

    public bool IsDead()
    {
        return isDead;
    }

    public void Invincible()
    {
        ++_invincibleCount;
    }

    public void NoInvincible()
    {
        if (0 < _invincibleCount)
        {
            --_invincibleCount;
        }
    }

    public void OnBeHit(BeHitParams p)
    {
        if (isDead || isInvincible)
        {
            return;
        }

        DamageForm damageForm = new DamageForm(p.dmgAmt);
        if (null != onDamageForm)
        {
            onDamageForm(damageForm);
        }

        int dmg = damageForm.baseDamage + damageForm.pumpingDamage;
        // Writing the total back makes beHitParams hold the damage actually applied, not the raw
        // amount.
        p.dmgAmt = dmg;
        beHitParams = p;

        // Example: a unit with 30 health hit for 50 ends at 0 and dies, but the full 50 is still
        // logged and reported.
        healthAmt = Mathf.Max(0, healthAmt - dmg);
        _recentDamages.Add(new KeyValuePair<float, int>(Time.time, dmg));
        if (0 >= healthAmt)
        {
            isDead = true;
        }

        // This is raised before onDie, so health listeners see zero before death handlers run.
        OnChanged(-dmg);

        if (isDead && null != onDie)
        {
            onDie();
        }
    }

    public void Heal(int amt)
    {
        int before = healthAmt;
        healthAmt = Mathf.Min(maxHealthAmt, healthAmt + amt);
        OnChanged(healthAmt - before);
    }

    public void OnChanged(int amt)
    {
        if (null != onChanged)
        {
            onChanged(this, amt);
        }
    }

    public float GetDecHPRatePerSec()
    {
        if (0 >= maxHealthAmt)
        {
            return 0f;
        }

        float now = Time.time;
        _recentDamages.RemoveAll(d => decHPWindow < now - d.Key);

        int sum = 0;
        foreach (KeyValuePair<float, int> d in _recentDamages)
        {
            sum += d.Value;
        }
        // Example: 20 and 30 damage within the window at max health 200 gives 50 / 200 / 1 = 0.25.
        return sum / (float)maxHealthAmt / decHPWindow;
    }
}
