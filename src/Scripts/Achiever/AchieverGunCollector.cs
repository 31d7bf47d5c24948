/*
 * Completes the gun-collection achievement once at least haveCount inventory items have a property
 * in the eGunBegin to eGunEnd range. CountOwnedItems is shared with the category collector.
 */
using System;
using System.Collections.Generic;

public partial class AchieverGunCollector
{
    public override void TryCompleteWithCheck()
    {
        if (this.haveCount > CountOwnedItems(itemData => itemData.HasPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd)))
        {
            return;
        }

        SetComplete();
        TryReport();
    }

    internal static int CountOwnedItems(Predicate<ItemData> match)
    {
        int ownedCount = 0;
        IList<InvItem> invs = Singleton<GameMgr>.Instance.savedData.invs;
        for (int i = 0; i < invs.Count; ++i)
        {
            // Entries without item data are skipped. Each entry counts, so two entries of one item
            // count twice.
            ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(invs[i].itemID);
            if (null != itemData && match(itemData))
            {
                ++ownedCount;
            }
        }
        return ownedCount;
    }
}
