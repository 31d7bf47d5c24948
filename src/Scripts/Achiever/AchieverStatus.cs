/// <summary>
/// Achievement status bits. eNone is 0, so HasState(eNone) is always false.
/// </summary>
[System.Flags]
public enum AchieverStatus
{
    eNone = 0,
    eCompleted = 1,
    eFinished = 2
}
