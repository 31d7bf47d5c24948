/*
 * On pickup, starts the holster's Pickup coroutine for gunID with amount 1 on GameMgr, then
 * returns this object to the pool.
 */
using UnityEngine;

public class PropItemGun : PropItem
{
    public int            gunID;

	public override void ApplyPropItem()
	{
		Singleton<GameMgr>.Instance.StartCoroutine(Singleton<GameMgr>.Instance.heroPropertyCache.holster.Pickup(gunID, 1));

		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}
}
