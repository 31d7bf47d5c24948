/*
 * Grenade-throw skill with a limited ammo count. ReadyThrowGrenade reads the weapon data and the
 * attack value for the item's level and fills the count from magAmmo. Each successful TryActivate
 * spends one grenade before the base cooldown logic runs. When the skill goes live, ActionSkill
 * spawns a pooled grenade at the hero's hand and throws it toward a point ahead of the hero. When
 * the lifetime ends, the hero behaviour is told the throw is over.
 */
using System;
using UnityEngine;

public class SkillThrowGrenade : SkillCommand
{
    public float fuseTime = 0.3f;

    public event Action<SkillCommand> onRefill = (SkillCommand a) => { };

    public int throwCount { get; private set; }
    /// <summary>
    /// Needs at least one grenade left and a finished cooldown.
    /// </summary>
    public bool canThrow { get { return 0 < throwCount && 0f >= coolTime; } }

    HeroPropertyCache _hpc;
    WeaponRangeData _wrd;
    int _atk;

    public void ReadyThrowGrenade(HeroPropertyCache hpc, IReadOnlyInvItem invItem)
    {
        _hpc = hpc;
        _wrd = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(invItem.itemID);
        WeaponLv wlv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(invItem.itemID, invItem.level);
        _atk = wlv.atk;
        // The count starts full at the weapon's magAmmo; Refill restores the same value and raises
        // onRefill.
        throwCount = _wrd.magAmmo;
    }

    public void Refill()
    {
        throwCount = _wrd.magAmmo;
        if (null != onRefill)
        {
            onRefill(this);
        }
    }

    public override bool TryActivate()
    {
        if (false == canThrow)
        {
            return false;
        }
        --throwCount;
        return base.TryActivate();
    }

    public override void ActionSkill()
    {
        base.ActionSkill();

        GameMgr gameMgr = Singleton<GameMgr>.Instance;
        GameObject prefab = gameMgr.prefabLoader.GetPrefab(_wrd.prefabPathProjectile);

        // Uses the left-hand bone when there is one, otherwise a point one unit above the hero's
        // origin.
        Vector3 beginPos = (null != _hpc.boneLeftHandTr) ? _hpc.boneLeftHandTr.position : _hpc.transform.position + Vector3.up;
        // The spawn point keeps the hero's own Z, so the grenade stays on the hero's lane.
        beginPos.z = _hpc.transform.position.z;

        GameObject goGrenade = gameMgr.reuseMgr.Use(prefab, beginPos, Quaternion.identity);
        goGrenade.transform.SetParent(gameMgr.parentMgr.etcParent);

        Grenade grenade = goGrenade.GetComponent<Grenade>();
        grenade.Ready(skillData, beginPos);

        // The target is range units along X on the side the hero faces, at the hero's height.
        Vector3 target = _hpc.transform.position + new Vector3(GHelper.CheckSign(_hpc.transform.forward.x) * _wrd.range, 0f, 0f);
        grenade.TryThrowToTarget(target, _wrd.bulletVelocity, fuseTime, _atk);
    }

    protected override void EndSkill()
    {
        _hpc.beh.EndThrowGrenade();
    }
}
