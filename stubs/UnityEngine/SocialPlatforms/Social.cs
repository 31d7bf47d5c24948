// Stand-in for UnityEngine.Social: forwards to the active social platform (Local until a plugin activates its own).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Forwards each call to Active, which makes a Local platform when none was set.
    /// </summary>
    public static class Social
    {
        static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
