// Stand-in for GooglePlayGames.PlayGamesPlatform: the Google Play Games social platform (sign-in, achievements, saved games as files).
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static SavedGameRequestStatus? savedGameFailure;
        static PlayGamesPlatform _instance;
        readonly SavedGameStore _savedGame;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            _savedGame = new SavedGameStore(() => signedIn, configuration.savedGamesEnabled);
        }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform(new PlayGamesClientConfiguration())); }
        }

        /// <summary>
        /// Folder that exists only in this stub and holds the saves; the real plugin stores them in
        /// the player's cloud.
        /// </summary>
        public static string savedGamesFolder
        {
            get
            {
                string user = string.Join("_", userId.Split(Path.GetInvalidFileNameChars()));
                return Path.Combine(Application.persistentDataPath, "GooglePlayGames", user);
            }
        }

        public ISavedGameClient SavedGame
        {
            get { return _savedGame; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance != null)
            {
                Debug.LogWarning("PlayGamesPlatform already initialized. Ignoring this call.");
                return;
            }
            _instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Only clears the flag and logs; the real SignOut also ends the Google session.
        /// </summary>
        public void SignOut()
        {
            signedIn = false;
            Debug.Log("PlayGamesPlatform: signed out");
        }
    }
}
