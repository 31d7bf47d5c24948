public partial class AchieverGunCateCollector
{
    public override void TryCompleteWithCheck()
    {
        // Completes only when at least weaponCount owned items have weaponType, e.g. 3 required
        // and 3 owned passes.
        if (this.weaponCount > AchieverGunCollector.CountOwnedItems(itemData => itemData.HasProperty(this.weaponType)))
        {
            return;
        }

        SetComplete();
        TryReport();
    }
}
