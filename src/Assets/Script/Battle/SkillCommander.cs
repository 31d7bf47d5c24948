/*
 * Collects the SkillCommand components under this object, keyed by the Animator hash of each
 * GameObject's name. It passes the Ready, activate and cancel calls on to them. Init must run
 * before Ready or any lookup, since it fills the table.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillCommander : MonoBehaviour
{
    public Dictionary<int, SkillCommand> skillPack = new Dictionary<int, SkillCommand>();

    public bool isHoldMove
    {
        get
        {
            foreach (KeyValuePair<int, SkillCommand> pair in skillPack)
            {
                if (pair.Value.isHoldMove)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void Init()
    {
        skillPack.Clear();
        // Inactive children are included. Two skills with the same name share one key, and the
        // later one replaces the earlier.
        foreach (SkillCommand sc in GetComponentsInChildren<SkillCommand>(true))
        {
            int hashKey = Animator.StringToHash(sc.name);
            sc.Init(Singleton<GameMgr>.Instance.dataMgr.GetSkillByHashKey(hashKey));
            skillPack[hashKey] = sc;
        }
    }

    public void Ready()
    {
        foreach (KeyValuePair<int, SkillCommand> pair in skillPack)
        {
            pair.Value.Ready();
        }
    }

    public T GetSkillCommand<T>(string name) where T : SkillCommand
    {
        SkillCommand sc;
        if (skillPack.TryGetValue(Animator.StringToHash(name), out sc))
        {
            // Returns null when the name is unknown or when the stored skill is not of type T.
            return sc as T;
        }
        return null;
    }

    public bool ActivateByName(string name, out float coolTime)
    {
        coolTime = 0f;
        SkillCommand sc = GetSkillCommand<SkillCommand>(name);
        if (null == sc)
        {
            return false;
        }

        bool activated = sc.TryActivate();
        // The cool time is reported even when activation fails, and it stays 0 for an unknown
        // name.
        coolTime = sc.coolTime;
        return activated;
    }

    public void CancelAll()
    {
        foreach (KeyValuePair<int, SkillCommand> pair in skillPack)
        {
            pair.Value.Cancel();
        }
    }
}
