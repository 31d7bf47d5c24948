/// <summary>
/// One-bit result flags that combine with bitwise OR.
/// </summary>
[System.Flags]
public enum ResultFlags
{
    eResultFlagPlay = 1,
    eResultFlagHas = 2,
    eResultFlagSuccess = 4,
    eResultFlagFailure = 8,
    eResultFlagPaid = 16,
    eResultFlagViewed = 32,
    eResultFlagHasAD = 64
}
