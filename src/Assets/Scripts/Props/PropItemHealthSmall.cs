/*
 * Heals by the flat small amount on pickup, then returns its parent object to the pool.
 */
using UnityEngine;

public class PropItemHealthSmall : PropItem
{
	public override void ApplyPropItem()
	{
		ApplyPropItemHealthSmall();
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(transform.parent.gameObject);
	}
}
