/// <summary>
/// Failure bits that Biller sets and clears for billing init and inventory query.
/// </summary>
[System.Flags]
public enum BillerStatus
{
    eBillerInitFailure = 1,
    eBillerQueryFailure = 2
}
