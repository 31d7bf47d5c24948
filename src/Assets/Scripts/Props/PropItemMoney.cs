/*
 * On pickup, earns softCurrency through the result manager, then returns its parent object to the
 * pool.
 */
using UnityEngine;

public class PropItemMoney : PropItem
{
    public int          softCurrency;

	public override void ApplyPropItem()
	{
		ApplyPropItemMoney(softCurrency);
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(transform.parent.gameObject);
	}
}
