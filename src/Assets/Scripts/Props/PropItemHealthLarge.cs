/*
 * Heals by the large health rate on pickup, then returns its parent object to the pool.
 */
using UnityEngine;

public class PropItemHealthLarge : PropItem
{
	public override void ApplyPropItem()
	{
		ApplyPropItemHealthLarge();
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(transform.parent.gameObject);
	}
}
