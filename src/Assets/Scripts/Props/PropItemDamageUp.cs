/*
 * Applies the damage-up buff on pickup, then returns its parent object to the pool.
 */
using UnityEngine;

public class PropItemDamageUp : PropItem
{
	public override void ApplyPropItem()
	{
		ApplyPropItemDamage();
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(transform.parent.gameObject);
	}
}
