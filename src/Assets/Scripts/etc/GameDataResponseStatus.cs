/// <summary>
/// Outcomes a saved-game load or save reports, from success to specific errors.
/// </summary>
public enum GameDataResponseStatus
{
    SuccessLoadSave,
    TimeoutError,
    InternalError,
    AuthenticationError,
    BadInputError,
    SavedGameSelected,
    UserClosedUI,
    Unknown,
    AlreadySynchronization,
    ConflictSession,
    ToJsonError
}
