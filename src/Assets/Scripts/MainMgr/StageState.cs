/// <summary>
/// Outcome of a stage: still playing, cleared, or failed.
/// </summary>
public enum StageState
{
    ePlay = 0,
    eSuccess,
    eFail,
}
