/// <summary>
/// Read-only view of an inventory entry: serialKey, itemID, level, number and expiration.
/// </summary>
public interface IReadOnlyInvItem
{
    string serialKey { get; }
    int itemID { get; }
    int level { get; }
    int number { get; }
    long expiration { get; }
}
