// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): calls go to the
// active platform; until a platform is activated a local one answers, with nobody signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ILocalUser also has Authenticate, friends and underage, and takes userName and id
    /// from IUserProfile; only three members are kept here.
    /// </summary>
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    internal class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public string userName => string.Empty;
        public string id => string.Empty;
        public bool authenticated => false;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social: ShowAchievementsUI (no platform active)");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: ShowLeaderboardUI (no platform active)");
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser => Active.localUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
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
