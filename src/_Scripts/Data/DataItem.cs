/*
 * Serializable inventory and upgrade-level records. They cover a base inventory slot keyed by a
 * serial string, per-level weapon stats with a payment type, and an ItemLv base holding upgrade
 * and purchase prices, which each consumable or gear type extends with its own effect values.
 */
using System;


[Serializable]
public class InvSlot
{
    public InvSlot()
    {
    }

    public string serialKey;

    /// <summary>
    /// Virtual so derived slots can accept items; this base version refuses every item by returning
    /// false.
    /// </summary>
    public virtual bool Equip(InvItem invItem)
    {
        return false;
    }
}

[Serializable]
public class WeaponLv
{
    public int lv;
    public GameEnums paymentType;
    public int atk;
    public SecurityInt upgradePrice = new SecurityInt();
}

[Serializable]
public class ItemLv
{
    /// <summary>
    /// Both prices start as fresh SecurityInt objects, so every level row, including each derived
    /// kind, has non-null price fields.
    /// </summary>
    public SecurityInt upgradePrice = new SecurityInt();
    public SecurityInt price = new SecurityInt();
}

[Serializable]
public class ItemLvHealth : ItemLv
{
    public int small;
    public float largeRate;
}

[Serializable]
public class ItemLvMagazine : ItemLv
{
    public int sg;
    public int smg;
    public int ar;
    public int sr;
}

[Serializable]
public class ItemLvShield : ItemLv
{
    public float duration;
    public int amt;
}

[Serializable]
public class ItemLvDamageUp : ItemLv
{
    public float atkRate;
    public float duration;
}

[Serializable]
public class ItemLvGasoline : ItemLv
{
    public int qty;
}

[Serializable]
public class ItemLvRandomBox : ItemLv
{
    public float appearRate;
}

[Serializable]
public class ItemLvKickBoots : ItemLv
{
    public int atk;
    public float knockBack;
}

[Serializable]
public class ItemLvMagazineRate : ItemLv 
{
    public float magRate;
}

[Serializable]
public class ItemLvExHP : ItemLv 
{
    public int health;
}

[Serializable]
public class ItemLvExMagazine : ItemLv 
{
    public float rate;
}

[Serializable]
public class ItemLvGear : ItemLv 
{
    public float rate;
}

[Serializable]
public class ItemLvGrenadeFrag : ItemLv 
{
    public int atk;
    public int qty;
}
