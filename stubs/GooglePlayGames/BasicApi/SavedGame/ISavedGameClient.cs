// Stand-in for GooglePlayGames.BasicApi.SavedGame types: the saved-game client, its metadata, statuses and update builder.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        /// <summary>
        /// Value 0 here, whereas the plugin lists other strategies before it.
        /// </summary>
        UseUnmerged
    }

    /// <summary>
    /// Empty here; the plugin's metadata exposes properties such as IsOpen, Filename, Description
    /// and TotalTimePlayed.
    /// </summary>
    public interface ISavedGameMetadata
    {
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    public class SavedGameMetadataUpdate
    {
        internal string description;
        internal TimeSpan? playedTime;

        public class Builder
        {
            readonly SavedGameMetadataUpdate _update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedDescription(string description)
            {
                _update.description = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                _update.playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { description = _update.description, playedTime = _update.playedTime };
            }
        }
    }
}
