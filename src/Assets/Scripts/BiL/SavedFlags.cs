/// <summary>
/// Bit flags for persisted settings and agreements, combinable since each is one bit.
/// </summary>
[System.Flags]
public enum SavedFlags
{
    eSavedFlagSound = 1,
    eSavedFlagBGM = 2,
    eSavedFlagPush = 4,
    eSavedFlagManualLogin = 8,
    eSavedFlagAgreedPerson = 16,
    eSavedFlagAgreedUse = 32,
    eSavedFlagHaveToRateIt = 64
}
