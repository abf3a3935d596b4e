/*
 * Keeps persistent player state in Unity PlayerPrefs behind static properties and helpers. Each
 * getter reads its key with a default that stands for "never set". Each setter writes straight
 * through, so nothing is cached here and every read sees the latest write. Booleans are stored as
 * 1 or 0 and enums as their int values. Per-item flags for missions, themes, players, tasks and
 * cross-promo games use a fixed prefix plus the item id as the key. Dates go through
 * PlayerPrefsUtils, and coin changes are announced through OnCoinsCountChanged.
 */
using System;
using UnityEngine;

public static class PlayerData
{
	#region User Ids
	/// <summary>
	/// Returns the stored user id once one has been set, and otherwise falls back to DeviceId, so
	/// callers get an id even before any user id exists.
	/// </summary>
	public static string UserId
	{
		get
		{
			if (PlayerPrefs.HasKey("user_id"))
				return PlayerPrefs.GetString("user_id");

			return DeviceId;
		}
		set
		{
			PlayerPrefs.SetString("user_id", value);
		}
	}

	public static string DeviceId
	{
		get
		{
			// Generated on the first read as a lowercase GUID and stored, so every later read
			// returns the same value.
			if (!PlayerPrefs.HasKey("device_id"))
				PlayerPrefs.SetString("device_id", Guid.NewGuid().ToString().ToLower());
			return PlayerPrefs.GetString("device_id");
		}
	}
	#endregion

	#region Purchase
	public static int PurchasesCount
	{
		get { return PlayerPrefs.GetInt("PurchasesCount", 0); }
		set { PlayerPrefs.SetInt("PurchasesCount", value); }
	}

	public static bool AdsEnabled
	{
		// Defaults to 1, so ads stay on until turned off. NotificationsEnabled and
		// PlayGamesEnabled share this opt-out default, while RegisteredForNotifications defaults
		// to off.
		get { return PlayerPrefs.GetInt("AdsEnabled", 1) == 1; }
		set { PlayerPrefs.SetInt("AdsEnabled", value ? 1 : 0); }
	}
	#endregion

	#region Notifications
	public static bool NotificationsEnabled
	{
		get { return PlayerPrefs.GetInt("NotificationsEnabled", 1) == 1; }
		set { PlayerPrefs.SetInt("NotificationsEnabled", value ? 1 : 0); }
	}

	public static bool RegisteredForNotifications
	{
		get { return PlayerPrefs.GetInt("RegisteredForNotifications", 0) == 1; }
		set { PlayerPrefs.SetInt("RegisteredForNotifications", value ? 1 : 0); }
	}
	#endregion

	#region Game scores
	public static int ArcadeRecordScore
	{
		get { return PlayerPrefs.GetInt("ArcadeRecordScore", 0); }
		set { PlayerPrefs.SetInt("ArcadeRecordScore", value); }
	}

	public static int ArcadeRecordRing
	{
		// -100 is returned while no record ring has been stored. The last-ring keys of both modes
		// share this default.
		get { return PlayerPrefs.GetInt("ArcadeRecordRing", -100); }
		set { PlayerPrefs.SetInt("ArcadeRecordRing", value); }
	}

	public static int ArcadeLastRing
	{
		get { return PlayerPrefs.GetInt("ArcadeLastRing", -100); }
		set { PlayerPrefs.SetInt("ArcadeLastRing", value); }
	}

	public static float ArcadeLastAngle
	{
		get { return PlayerPrefs.GetFloat("ArcadeLastAngle", 0); }
		set { PlayerPrefs.SetFloat("ArcadeLastAngle", value); }
	}

	public static int HellRecordScore
	{
		get { return PlayerPrefs.GetInt("HellRecordScore", 0); }
		set { PlayerPrefs.SetInt("HellRecordScore", value); }
	}

	public static int HellRecordRing
	{
		get { return PlayerPrefs.GetInt("HellRecordRing", -100); }
		set { PlayerPrefs.SetInt("HellRecordRing", value); }
	}

	public static int HellLastRing
	{
		get { return PlayerPrefs.GetInt("HellLastRing", -100); }
		set { PlayerPrefs.SetInt("HellLastRing", value); }
	}

	public static float HellLastAngle
	{
		get { return PlayerPrefs.GetFloat("HellLastAngle", 0); }
		set { PlayerPrefs.SetFloat("HellLastAngle", value); }
	}

	public static int LastScore
	{
		get { return PlayerPrefs.GetInt("LastScore", 0); }
		set { PlayerPrefs.SetInt("LastScore", value); }
	}
	#endregion

	#region Coins
	/// <summary>
	/// Invoked after every CoinsCount write, including writes that leave the value unchanged. It
	/// carries no arguments, so handlers must read CoinsCount themselves.
	/// </summary>
	public static Action OnCoinsCountChanged;

	public static int CoinsCount
	{
		get { return PlayerPrefs.GetInt("CoinsCount", 0); }
		set
		{
			// The value is stored before the event fires, so handlers that read CoinsCount see the
			// new total.
			PlayerPrefs.SetInt("CoinsCount", value);

			if (OnCoinsCountChanged != null)
				OnCoinsCountChanged();
		}
	}

	public static int DailyCoinsDay
	{
		get { return PlayerPrefs.GetInt("DailyCoinsDay", 0); }
		set { PlayerPrefs.SetInt("DailyCoinsDay", value); }
	}
	#endregion

	#region Missions
	public static bool IsMissionCompleted(string missionId)
	{
		return PlayerPrefs.GetInt("MissionState_" + missionId, 0) == 1;
	}

	/// <summary>
	/// Marking a mission done also resets its try counter to 0, so a completed mission reads as
	/// having zero tries.
	/// </summary>
	public static void SetMissionCompleted(string missionId)
	{
		PlayerPrefs.SetInt("MissionState_" + missionId, 1);
		PlayerPrefs.SetInt("MissionTries_" + missionId, 0);
	}

	public static int GetMissionTries(string missionId)
	{
		return PlayerPrefs.GetInt("MissionTries_" + missionId, 0);
	}

	public static void IncreaseMissionTries(string missionId)
	{
		// Read-modify-write of the stored counter: starting from the default 0, the first call
		// stores 1.
		PlayerPrefs.SetInt("MissionTries_" + missionId, GetMissionTries(missionId) + 1);
	}
	#endregion

	#region Themes
	public static string DefaultThemeId
	{
		get { return PlayerPrefs.GetString("DefaultTheme", "YellowSimple"); }
		set { PlayerPrefs.SetString("DefaultTheme", value); }
	}

	public static bool IsThemePurchased(string themeId)
	{
		return PlayerPrefs.GetInt("ThemeState_" + themeId, 0) == 1;
	}

	public static void SetThemePurchased(string themeId)
	{
		PlayerPrefs.SetInt("ThemeState_" + themeId, 1);
	}
	#endregion

	#region Players
	public static string DefaultPlayerId
	{
		get { return PlayerPrefs.GetString("DefaultPlayer", "PurpleBall"); }
		set { PlayerPrefs.SetString("DefaultPlayer", value); }
	}

	public static bool IsPlayerPurchased(string playerId)
	{
		return PlayerPrefs.GetInt("PlayerState_" + playerId, 0) == 1;
	}

	public static void SetPlayerPurchased(string playerId)
	{
		PlayerPrefs.SetInt("PlayerState_" + playerId, 1);
	}
	#endregion

	#region Tutorial
	public static bool TutorialCompleted
	{
		get { return PlayerPrefs.GetInt("TutorialCompleted", 0) == 1; }
		set { PlayerPrefs.SetInt("TutorialCompleted", value ? 1 : 0); }
	}
	#endregion

	#region Missions
	public static bool MissionsUnlocked
	{
		get { return PlayerPrefs.GetInt("MissionsUnlocked", 0) == 1; }
		set { PlayerPrefs.SetInt("MissionsUnlocked", value ? 1 : 0); }
	}

	public static bool MissionsHighlightShowed
	{
		get { return PlayerPrefs.GetInt("MissionsHighlightShowed", 0) == 1; }
		set { PlayerPrefs.SetInt("MissionsHighlightShowed", value ? 1 : 0); }
	}
	#endregion

	#region Hell	
	public static bool HellUnlocked
	{
		get { return PlayerPrefs.GetInt("HellUnlocked", 0) == 1; }
		set { PlayerPrefs.SetInt("HellUnlocked", value ? 1 : 0); }
	}
	#endregion

	#region Tasks
	public static int ActiveTaskNum
	{
		// -1 is returned until a task number has been stored.
		get { return PlayerPrefs.GetInt("ActiveTaskNum", -1); }
		set { PlayerPrefs.SetInt("ActiveTaskNum", value); }
	}

	public static TaskState GetTaskState(string taskId)
	{
		// The stored int is cast back to TaskState, so an unset key yields the member whose value
		// is 0.
		return (TaskState)PlayerPrefs.GetInt("TaskState_" + taskId, 0);
	}

	public static void SetTaskState(string taskId, TaskState newState)
	{
		PlayerPrefs.SetInt("TaskState_" + taskId, (int)newState);
	}

	public static int GetTaskData(string taskId)
	{
		return PlayerPrefs.GetInt("TaskData_" + taskId, -1);
	}

	public static void SetTaskData(string taskId, int newData)
	{
		PlayerPrefs.SetInt("TaskData_" + taskId, newData);
	}

	public static int DaysFromFirstLaunch
	{
		get
		{
			var firstLaunchDate = PlayerPrefsUtils.GetDateTime("first_launch_date");
			var currentDateTime = Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime;
			// Both dates are cut to year, month and day before subtracting, so the result counts
			// calendar days. For example, a first launch at 23:50 and a server time of 00:10 the
			// next day give 1, even though only 20 minutes passed. The current time comes from
			// ServerTime, not from the device clock.
			return (int)(new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day) - new DateTime(firstLaunchDate.Year, firstLaunchDate.Month, firstLaunchDate.Day)).TotalDays;
		}
	}
	#endregion

	#region Game Plays Count
	public static int ArcadePlaysCount
	{
		get { return PlayerPrefs.GetInt("ArcadePlaysCount", 0); }
		set { PlayerPrefs.SetInt("ArcadePlaysCount", value); }
	}

	public static int HellPlaysCount
	{
		get { return PlayerPrefs.GetInt("HellPlaysCount", 0); }
		set { PlayerPrefs.SetInt("HellPlaysCount", value); }
	}

	public static int TotalPlaysCount
	{
		get { return PlayerPrefs.GetInt("TotalPlaysCount", 0); }
		set { PlayerPrefs.SetInt("TotalPlaysCount", value); }
	}
	#endregion

	#region Daily Rewards
	public static int DailyRewardDay
	{
		// -1 is returned until a day has been stored, as with SubscriptionDiamondDay below.
		get { return PlayerPrefs.GetInt("DailyRewardDay", -1); }
		set { PlayerPrefs.SetInt("DailyRewardDay", value); }
	}

	public static bool DailyRewardsActivated
	{
		get { return PlayerPrefs.GetInt("DailyRewardsActivated", 0) == 1; }
		set { PlayerPrefs.SetInt("DailyRewardsActivated", value ? 1 : 0); }
	}

	public static int SubscriptionDiamondDay
	{
		get { return PlayerPrefs.GetInt("SubscriptionDiamondDay", -1); }
		set { PlayerPrefs.SetInt("SubscriptionDiamondDay", value); }
	}
	#endregion

	#region Google Play Games
	public static bool PlayGamesEnabled
	{
		get { return PlayerPrefs.GetInt("PlayGames", 1) == 1; }
		set { PlayerPrefs.SetInt("PlayGames", value ? 1 : 0); }
	}
	#endregion

	#region Last Ad Time
	public static DateTime AdLastTime
	{
		get
		{
			// Returns DateTime.MinValue when nothing was stored, so any elapsed-time check against
			// it sees a very long interval. RateGameTime uses the same fallback.
			if (PlayerPrefsUtils.HasDateTime("AdLastTime"))
				return PlayerPrefsUtils.GetDateTime("AdLastTime");
			return DateTime.MinValue;
		}
		set
		{
			PlayerPrefsUtils.SetDateTime("AdLastTime", value);
		}
	}
	#endregion

	#region Rate Game Popup
	public static DateTime RateGameTime
	{
		get 
		{
			if (PlayerPrefsUtils.HasDateTime("RateGameTime"))
				return PlayerPrefsUtils.GetDateTime("RateGameTime");
			return DateTime.MinValue;
		}
		set 
		{
			PlayerPrefsUtils.SetDateTime("RateGameTime", value);
		}
	}

	public static int RateGameCount
	{
		get { return PlayerPrefs.GetInt("RateGameCount", 0); }
		set { PlayerPrefs.SetInt("RateGameCount", value); }
	}
	#endregion

	#region Helpers
	public static void ActivatePrize(CommonPrize prize)
	{
		// Grants exactly one thing, in priority order: an unowned player, otherwise an unowned
		// theme, otherwise the prize's coins. If the prize's player is unowned, the theme is not
		// granted even when it is also unowned. A prize whose player and theme are both owned or
		// absent pays out CoinsCount instead.
		if (prize.PlayerPrize != null && !PlayerData.IsPlayerPurchased(prize.PlayerPrize.PlayerId))
		{
			PlayerData.SetPlayerPurchased(prize.PlayerPrize.PlayerId);
		}
		else if (prize.ThemePrize != null && !PlayerData.IsThemePurchased(prize.ThemePrize.ThemeId))
		{
			PlayerData.SetThemePurchased(prize.ThemePrize.ThemeId);
		}
		else
		{
			PlayerData.CoinsCount += prize.CoinsCount;
		}
	}
	#endregion

	#region Privacy Policy
	public static bool PrivacyPolicyPopupShown
	{
		get { return PlayerPrefs.GetInt("PrivacyPolicyPopupShown", 0) == 1; }
		set { PlayerPrefs.SetInt("PrivacyPolicyPopupShown", value ? 1 : 0); }
	}
	#endregion

	#region Cross Promo
	public static bool IsCrossPromoGameClicked(string gameId)
	{
		return PlayerPrefs.GetInt("CrossPromoGameClicked_" + gameId, 0) == 1;
	}

	public static void SetCrossPromoGameClicked(string gameId)
	{
		PlayerPrefs.SetInt("CrossPromoGameClicked_" + gameId, 1);
	}
	#endregion

	#region A/B test
	public static ABArcadeTestState ABArcadeTestState
	{
		// Stored as the enum's int, so an unset key reads as the member with value 0.
		get { return (ABArcadeTestState)PlayerPrefs.GetInt("ABArcadeTestState", 0); }
		set { PlayerPrefs.SetInt("ABArcadeTestState", (int) value); }
	}

	public static int ABArcadeTestAdaptiveStage
	{
		get { return PlayerPrefs.GetInt("ABArcadeTestAdaptiveStage", 0); }
		set { PlayerPrefs.SetInt("ABArcadeTestAdaptiveStage", value); }
	}
	#endregion
}
