/*
 * On pickup, reports one gasoline item to the stage manager by its looked-up ID, then returns this
 * object to the pool.
 */
using UnityEngine;

public class PropItemGasoline : PropItem
{
	public override void ApplyPropItem()
	{
		ArgsAcqItem args = new ArgsAcqItem();
		args.acqItemID = Singleton<GameMgr>.Instance.dataMgr.GetItemIDByProperty(GameEnums.ePickUpGasoline);
		args.acqItemAmt = 1;
		Singleton<GameMgr>.Instance.stageMgr.Poll(args);
		Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
	}
}
