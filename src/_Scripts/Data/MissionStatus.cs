/// <summary>
/// Bit flags, so a mission can be both complete and paid (value 3).
/// </summary>
[System.Flags]
public enum MissionStatus
{
    eNone = 0,
    eComplete = 1,
    ePaid = 2
}
