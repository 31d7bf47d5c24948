/// <summary>
/// Sync step flags, where eSyncNone is 0 and each step has its own bit.
/// </summary>
[System.Flags]
public enum SyncTaskStatus
{
    eSyncNone = 0,
    eSyncSessionCheck = 1,
    eSyncNewSession = 2,
    eSyncLoad = 4,
    eSyncSave = 8
}
