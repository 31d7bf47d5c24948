/*
 * Applies the small heal on pickup, then returns this object itself, not its parent, to the pool.
 */
using UnityEngine;

public class PropItemSheild : PropItem
{
	public override void ApplyPropItem()
	{
		ApplyPropItemHealthSmall();
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}
}
