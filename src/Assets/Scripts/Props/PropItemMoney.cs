using UnityEngine;
using UnityEngine;

public class PropItemMoney : PropItem
{
    public int          softCurrenty;

	public override void ApplyPropItem()
	{
		ApplyPropItemMoney(softCurrenty);
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(transform.parent.gameObject);
	}
}
