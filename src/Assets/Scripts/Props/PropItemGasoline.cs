using UnityEngine;
using UnityEngine;

public class PropItemGasoline : PropItem
{
	public override void ApplyPropItem()
	{
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}
}
