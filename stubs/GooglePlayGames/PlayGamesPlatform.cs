// Stand-in for the Google Play Games plug-in: Authenticate signs in a local player at once; reported
// scores (best per board) are kept in Scores; achievement progress and the UI calls only log.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        /// <summary>
        /// Name and id are fixed values here, not those of a signed-in account.
        /// </summary>
        public string userName => "Player";
        public string id => "local-player";
        public bool authenticated { get; internal set; }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public ILocalUser localUser => user;

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        /// <summary>
        /// Sign-in succeeds at once here, silent or not. Play Games may fail, or show its sign-in
        /// screen when the call is not silent.
        /// </summary>
        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            Debug.Log("PlayGames: Authenticate silent=" + silent);
            user.authenticated = true;
            callback?.Invoke(true, null);
        }

        public void SignOut()
        {
            Debug.Log("PlayGames: SignOut");
            user.authenticated = false;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("PlayGames: ReportProgress " + achievementID + " " + progress);
            callback?.Invoke(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("PlayGames: ReportScore " + board + " " + score);
            if (user.authenticated)
            {
                long best;
                if (!Scores.TryGetValue(board, out best) || score > best)
                {
                    Scores[board] = score;
                }
            }
            callback?.Invoke(user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGames: ShowAchievementsUI");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("PlayGames: ShowLeaderboardUI");
        }
    }
}
