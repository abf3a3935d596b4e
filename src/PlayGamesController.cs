/*
 * Wraps Google Play Games sign-in, achievements and leaderboards behind a player toggle stored in
 * PlayerData and a build-wide PlayGamesDisabled switch. Setting the toggle stores the new state,
 * raises OnPlayGamesStateChanged and signs in or out. Opening the achievements or leaderboard UI
 * records whether the user was signed in. When the app resumes, a delayed check turns the toggle
 * off if that sign-in was lost.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System;

public class PlayGamesController : Singleton<PlayGamesController>
{
    /// <summary>
    /// Set only by the Open methods and consumed by the next resume in OnApplicationPause.
    /// </summary>
    private bool checkAuthAfterPause = false;

    public event Action OnPlayGamesStateChanged;

    public bool IsPlayGamesEnabled {
		// True only when the build allows Play Games and the player has turned it on.
		get {return !BuildConfigurator.Instance.Common.PlayGamesDisabled && PlayerData.PlayGamesEnabled;}
        set {
			if (BuildConfigurator.Instance.Common.PlayGamesDisabled) return;
            SwitchPlayGames(value);
        }
    }

    /// <summary>
    /// With noLogout true, the stored state and listeners are updated without starting a sign-in or
    /// sign-out; a failed sign-in uses this to turn the toggle off without re-entering
    /// LoginPlayGames.
    /// </summary>
    void SwitchPlayGames(bool enable, bool noLogout = false) {
		if (BuildConfigurator.Instance.Common.PlayGamesDisabled) return;
		PlayerData.PlayGamesEnabled = enable;
        if (OnPlayGamesStateChanged != null)
            OnPlayGamesStateChanged();
        if (!noLogout) {
            if (enable)
                LoginPlayGames();
            else
                LogoutPlayGames();
        }
    }

    public void LoginPlayGames() {
        if (!IsPlayGamesEnabled)
            return;
        if (PlayGamesPlatform.Instance.IsAuthenticated())
            return;
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        // The first attempt is the one logged as silent; only if it fails is a second, interactive
        // attempt made, and if that also fails the toggle is switched off.
        PlayGamesPlatform.Instance.Authenticate((success, error) => {
            Debug.Log("GM, success silent = " + success);
            if (!success) {
                Debug.Log("GM, error = " + error);
                PlayGamesPlatform.Instance.Authenticate((interactiveSuccess, interactiveError) => {
                    Debug.Log("GM, success normal = " + interactiveSuccess);
                    if (!interactiveSuccess) {
                        Debug.Log("GM, error = " + interactiveError);
                        SwitchPlayGames(false, true);
                    } else {
                        Debug.Log("GM, userName = " + Social.localUser.userName);
                        Debug.Log("GM, id = " + Social.localUser.id);
                    }
                }, false);
            } else {
                Debug.Log("GM, userName = " + Social.localUser.userName);
                Debug.Log("GM, id = " + Social.localUser.id);
            }
        },true);
    }

    public void LogoutPlayGames(bool force = false) {
        if (!Social.localUser.authenticated || force)
            return;
        PlayGamesPlatform.Instance.SignOut();
    }

    public void UnlockAchievement(string achievId) {
        if (!IsPlayGamesEnabled)
            return;
        if (!Social.localUser.authenticated)
            return;
        if (!string.IsNullOrEmpty(achievId)) {
            // Reporting 100 percent progress unlocks the achievement; a null or empty id is
            // ignored.
            Social.ReportProgress(achievId, 100.0f, success => {
                Debug.Log("GM, achiev = " + achievId + ", success = " + success);
            });
        }
    }

    public void SaveScore(int score, bool hell = false) {
        if (!IsPlayGamesEnabled)
            return;
        if (!Social.localUser.authenticated)
            return;
        // Zero and negative scores are not reported; the hell flag selects the hell leaderboard
        // id.
        if (score <= 0)
            return;
        Social.ReportScore(score, hell ? GPGSIds.leaderboard_hell : GPGSIds.leaderboard, success => {
            Debug.Log("GM, score = " + score + ", success = " + success);
        });
    }

    public void OpenAchievements() {
		if (BuildConfigurator.Instance.Common.PlayGamesDisabled)
			return;
        checkAuthAfterPause = Social.localUser.authenticated;
        Social.ShowAchievementsUI();
    }

    public void OpenLeaderboards() {
		if (BuildConfigurator.Instance.Common.PlayGamesDisabled)
			return;
        checkAuthAfterPause = Social.localUser.authenticated;
        Social.ShowLeaderboardUI();
    }

    public void OnApplicationPause(bool pause)
    {
        Debug.Log("GM, GPG,  check = " + checkAuthAfterPause);
        Debug.Log("GM, GPG,  pause = " + pause);
        if (!pause && checkAuthAfterPause)
        {
            // Authentication is read 0.5 seconds after the resume, not at once.
            LeanTween.delayedCall(0.5f, () =>
            {
                Debug.Log("GM, GPG,  auth = " + Social.localUser.authenticated);
                if (!Social.localUser.authenticated)
                {
                    Debug.Log("GM, GPG,  autologout");
                    SwitchPlayGames(false);
                    LogoutPlayGames(true);
                }
            });
            // Reset right away, so each opening of the external UI yields at most one check.
            checkAuthAfterPause = false;
        }
    }
}
