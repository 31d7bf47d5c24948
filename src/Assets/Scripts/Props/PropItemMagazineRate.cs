/*
 * Loads the holster by the saved level's magazine rate, then returns its parent object to the
 * pool.
 */
using UnityEngine;

public class PropItemMagazineRate : PropItem
{
	public override void ApplyPropItem()
	{
		ApplyPropItemMagazineRate();
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(transform.parent.gameObject);
	}
}
