/*
 * Has no effect of its own on pickup; it only returns this object to the pool.
 */
using UnityEngine;

public class PropItemRandom : PropItem
{
	public override void ApplyPropItem()
	{
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}
}
