/*
 * Implements the save interface on Google Play Games saved games. Construction enables saved games
 * in the client configuration and activates the platform. Load and save both open the named
 * snapshot from the network first, keeping the unmerged version on conflict, and then either read
 * its bytes or commit new bytes with updated metadata. Each outcome, open failures included,
 * reaches the caller as a GameDataResponseBody whose status is translated by ConvertTo.
 */
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayGameServiceSaver : IPlaySaver
{
    public GooglePlayGameServiceSaver()
    {
        InitGooglePlayGameService();
    }


    /// <summary>
    /// Maps each listed plugin status onto the game's status set; any value not listed becomes
    /// Unknown.
    /// </summary>
    public static GameDataResponseStatus ConvertTo(SavedGameRequestStatus sgrs)
    {
        switch (sgrs)
        {
            case SavedGameRequestStatus.Success: return GameDataResponseStatus.SuccessLoadSave;
            case SavedGameRequestStatus.TimeoutError: return GameDataResponseStatus.TimeoutError;
            case SavedGameRequestStatus.InternalError: return GameDataResponseStatus.InternalError;
            case SavedGameRequestStatus.AuthenticationError: return GameDataResponseStatus.AuthenticationError;
            case SavedGameRequestStatus.BadInputError: return GameDataResponseStatus.BadInputError;
        }
        return GameDataResponseStatus.Unknown;
    }

    /// <summary>
    /// Picker statuses map the same way, and unlisted values become Unknown.
    /// </summary>
    public static GameDataResponseStatus ConvertTo(SelectUIStatus suis)
    {
        switch (suis)
        {
            case SelectUIStatus.SavedGameSelected: return GameDataResponseStatus.SavedGameSelected;
            case SelectUIStatus.UserClosedUI: return GameDataResponseStatus.UserClosedUI;
            case SelectUIStatus.InternalError: return GameDataResponseStatus.InternalError;
            case SelectUIStatus.TimeoutError: return GameDataResponseStatus.TimeoutError;
            case SelectUIStatus.AuthenticationError: return GameDataResponseStatus.AuthenticationError;
            case SelectUIStatus.BadInputError: return GameDataResponseStatus.BadInputError;
        }
        return GameDataResponseStatus.Unknown;
    }

    void InitGooglePlayGameService()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.Activate();
    }

    public void ShowGameData(Action<GameDataResponseBody> callback)
    {
        // Shows up to five saves, with deletion allowed and no new-save slot. The chosen metadata
        // is discarded, so the callback learns only the status, e.g. SavedGameSelected, with null
        // data.
        uint maxNumToDisplay = 5;
        bool allowCreateNew = false;
        bool allowDelete = true;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ShowSelectSavedGameUI("Select saved game",
                                               maxNumToDisplay,
                                               allowCreateNew,
                                               allowDelete,
                                               (SelectUIStatus status, ISavedGameMetadata game) =>
                                               {
                                                   GameDataResponseBody crb = GameDataResponseBody.Body(ConvertTo(status), null);
                                                   if (null != callback)
                                                   {
                                                       callback(crb);
                                                   }
                                               });
    }

    // Funcs for SavedGame Basic Sample 

    private void OpenSavedGame(string thatName, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // ReadNetworkOnly skips the device cache, and UseUnmerged is the conflict strategy; load
        // and save share this open, so a save commits onto the snapshot opened here.
        savedGameClient.OpenWithAutomaticConflictResolution(thatName,
                                        DataSource.ReadNetworkOnly,
                                        ConflictResolutionStrategy.UseUnmerged,
                                        callback);
    }

    public void LoadGameData(string thatName, Action<GameDataResponseBody> callback)
    {
        OpenSavedGame(thatName, (status, game) =>
        {
            // An open failure is reported directly with null data, and the read is skipped.
            if (SavedGameRequestStatus.Success != status)
            {
                GameDataResponseBody crb = GameDataResponseBody.Body(ConvertTo(status), null);
                if (null != callback)
                {
                    callback(crb);
                }
                return;
            }

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.ReadBinaryData(game, HandlerSavedGameDataRead(callback));
        });
    }

    private Action<SavedGameRequestStatus, byte[]> HandlerSavedGameDataRead(Action<GameDataResponseBody> callback)
    {
        return (status, data) =>
        {
            // An empty snapshot arrives as null resData through Body.
            GameDataResponseBody crb = GameDataResponseBody.Body(ConvertTo(status), data);
            if (null != callback)
            {
                callback(crb);
            }
        };
    }

    public void SaveGameData(string thatName, byte[] savedData, long playedTime, Action<GameDataResponseBody> callback)
    {
        OpenSavedGame(thatName, (status, game) =>
        {
            if (SavedGameRequestStatus.Success != status)
            {
                GameDataResponseBody crb = GameDataResponseBody.Body(ConvertTo(status), null);
                if (null != callback)
                {
                    callback(crb);
                }
                return;
            }

            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // playedTime is taken as seconds, e.g. 5400 becomes a 1 h 30 min TimeSpan; the
            // description stamps the name with the device's local time.
            TimeSpan playTime = TimeSpan.FromSeconds(Convert.ToDouble(playedTime));
            builder = builder.WithUpdatedPlayedTime(playTime).WithUpdatedDescription(thatName + " : " + DateTime.Now);

            SavedGameMetadataUpdate updateForKnownGame = builder.Build();

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.CommitUpdate(game, updateForKnownGame, savedData, HandlerSavedGameWritten(callback));
        });
    }

    private Action<SavedGameRequestStatus, ISavedGameMetadata> HandlerSavedGameWritten(Action<GameDataResponseBody> callback)
    {
        return (status,game) =>
        {
            // Only the commit status is passed on; the updated metadata is dropped.
            GameDataResponseBody crb = GameDataResponseBody.Body(ConvertTo(status), null);
            if (null != callback)
            {
                callback(crb);
            }
        };
    }
}
