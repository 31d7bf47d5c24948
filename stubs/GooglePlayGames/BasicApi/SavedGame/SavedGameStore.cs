// Stand-in for the Google Play Games cloud save store: each saved game is a file in PlayGamesPlatform.savedGamesFolder, answered on a later frame.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    internal sealed class SavedGameStore : ISavedGameClient
    {
        static readonly Regex _validName = new Regex("^[a-zA-Z0-9\\-._~]{1,100}$");
        readonly Func<bool> _signedIn;
        readonly bool _enabled;

        internal SavedGameStore(Func<bool> signedIn, bool enabled)
        {
            _signedIn = signedIn;
            _enabled = enabled;
        }

        SavedGameRequestStatus Check()
        {
            if (!_enabled)
            {
                Debug.LogError("Saved games are not enabled in PlayGamesClientConfiguration");
                return SavedGameRequestStatus.InternalError;
            }
            if (!_signedIn())
            {
                return SavedGameRequestStatus.AuthenticationError;
            }
            // A non-null PlayGamesPlatform.savedGameFailure forces every call to fail with that
            // status, a switch the real plugin lacks.
            return PlayGamesPlatform.savedGameFailure ?? SavedGameRequestStatus.Success;
        }

        /// <summary>
        /// Source and resolutionStrategy are ignored and the game is a local file, whereas the real
        /// client uses them to resolve conflicts between cloud versions.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            ServiceRunner.Later(() =>
            {
                SavedGameRequestStatus status = Check();
                if (status == SavedGameRequestStatus.Success && (filename == null || !_validName.IsMatch(filename)))
                {
                    status = SavedGameRequestStatus.BadInputError;
                }
                SavedGameFile file = status == SavedGameRequestStatus.Success ? new SavedGameFile(Path.Combine(PlayGamesPlatform.savedGamesFolder, filename)) : null;
                callback(status, file);
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            ServiceRunner.Later(() =>
            {
                SavedGameRequestStatus status = Check();
                SavedGameFile file = metadata as SavedGameFile;
                if (status == SavedGameRequestStatus.Success && (file == null || !file.isOpen))
                {
                    status = SavedGameRequestStatus.BadInputError;
                }
                byte[] data = status == SavedGameRequestStatus.Success ? file.Read() : null;
                completedCallback(status, data);
            });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            ServiceRunner.Later(() =>
            {
                SavedGameRequestStatus status = Check();
                SavedGameFile file = metadata as SavedGameFile;
                if (status == SavedGameRequestStatus.Success && (file == null || !file.isOpen || updatedBinaryData == null))
                {
                    status = SavedGameRequestStatus.BadInputError;
                }
                if (status != SavedGameRequestStatus.Success)
                {
                    callback(status, null);
                    return;
                }
                file.Write(updatedBinaryData, updateForMetadata);
                Debug.Log("PlayGamesPlatform: saved game " + Path.GetFileName(file.path) + " committed (" + updatedBinaryData.Length + " bytes)");
                callback(status, new SavedGameFile(file.path) { isOpen = false });
            });
        }

        /// <summary>
        /// No UI appears here: a signed-in caller always gets UserClosedUI with null metadata,
        /// whereas the real UI lets the player pick or create a save.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            ServiceRunner.Later(() =>
            {
                if (!_signedIn())
                {
                    callback(SelectUIStatus.AuthenticationError, null);
                    return;
                }
                Debug.Log("PlayGamesPlatform: saved game selection UI '" + uiTitle + "' shown and closed");
                callback(SelectUIStatus.UserClosedUI, null);
            });
        }

        sealed class SavedGameFile : ISavedGameMetadata
        {
            internal readonly string path;
            internal bool isOpen = true;

            internal SavedGameFile(string path)
            {
                this.path = path;
            }

            string metaPath
            {
                get { return path + ".meta"; }
            }

            internal byte[] Read()
            {
                return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            }

            /// <summary>
            /// Played time and description go to a two-line sidecar .meta file instead of the
            /// server's snapshot metadata.
            /// </summary>
            internal void Write(byte[] data, SavedGameMetadataUpdate update)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
                string[] meta = File.Exists(metaPath) ? File.ReadAllLines(metaPath) : new string[0];
                if (meta.Length != 2)
                {
                    meta = new[] { "0", "" };
                }
                if (update != null && update.playedTime.HasValue)
                {
                    meta[0] = update.playedTime.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture);
                }
                if (update != null && update.description != null)
                {
                    meta[1] = update.description.Replace("\r", " ").Replace("\n", " ");
                }
                File.WriteAllLines(metaPath, meta);
                isOpen = false;
            }
        }
    }
}
