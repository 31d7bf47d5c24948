// Stand-in for UnityEngine.SocialPlatforms.Local: sign-in answers from a setting, achievements recorded, scores logged, answers on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Fakes the platform for tests: sign-in succeeds unless GPGS_SIGNED_IN is "0" or "false", the
    /// user id comes from GPGS_USER_ID, scores are only logged, achievement progress keeps its
    /// highest value per ID while signed in, and callbacks run later through ServiceRunner.Later.
    /// </summary>
    public class Local : ISocialPlatform
    {
        public static bool signInSucceeds = !IsOff(Environment.GetEnvironmentVariable("GPGS_SIGNED_IN"));
        public static string userId = EnvOr("GPGS_USER_ID", "local-player");
        public static readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();
        readonly LocalUser _localUser = new LocalUser();

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        protected bool signedIn
        {
            get { return _localUser.authenticated; }
            set { _localUser.authenticated = value; }
        }

        static bool IsOff(string value)
        {
            return value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase);
        }

        static string EnvOr(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        protected static void Answer<T>(Action<T> callback, T value)
        {
            if (callback != null)
            {
                ServiceRunner.Later(() => callback(value));
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (signedIn)
            {
                achievementProgress.TryGetValue(achievementID, out double before);
                achievementProgress[achievementID] = Math.Max(before, progress);
                Debug.Log("Social: achievement " + achievementID + " progress " + progress);
            }
            Answer(callback, signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn)
            {
                Debug.Log("Social: score " + score + " on " + board);
            }
            Answer(callback, signedIn);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements UI shown");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboard UI shown");
        }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public string id
            {
                get { return authenticated ? userId : ""; }
            }

            public void Authenticate(Action<bool> callback)
            {
                ServiceRunner.Later(() =>
                {
                    authenticated = signInSucceeds;
                    Debug.Log("Social: sign-in " + (authenticated ? "as " + userId : "refused"));
                    callback?.Invoke(authenticated);
                });
            }
        }
    }
}
