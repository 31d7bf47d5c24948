using System.Collections.Generic;

public partial class AchieverGunCateCollector
{
    public override void TryCompleteWithCheck()
    {
        int ownedCount = 0;
        IList<InvItem> invs = Singleton<GameMgr>.Instance.savedData.invs;
        for (int i = 0; i < invs.Count; ++i)
        {
            ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(invs[i].itemID);
            if (null != itemData && itemData.HasProperty(this.weaponType))
            {
                ++ownedCount;
            }
        }

        if (this.weaponCount > ownedCount)
        {
            return;
        }

        SetComplete();
        TryReport();
    }
}
