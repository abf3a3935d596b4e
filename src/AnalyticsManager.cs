/*
 * Sends gameplay, navigation and purchase events to a Google Analytics tracker that Init
 * configures from the build configuration and player data. Each public Register method first
 * returns when statistics collection is off in the build settings. It then calls RegisterGAEvent,
 * which drops the event when Google Analytics is disabled in the build configuration. Otherwise
 * RegisterGAEvent builds a category/action/label hit and tags it through SetGADimensions. Init
 * fills the tracking code, bundle data and user id, so it has to run before events are logged.
 * Most events carry PlayerData.DaysFromFirstLaunch as action or label, so results can be grouped
 * by the player's age in days.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
	/// <summary>
	/// Public field set outside this class; Init, RefreshUserId, RegisterGAEvent and the purchase
	/// logging all dereference it.
	/// </summary>
	public GoogleAnalyticsV4 gaTracker;
	
	/// <summary>
	/// This gate comes from BuildSettings and is separate from GoogleAnalyticsEnabled, which
	/// RegisterGAEvent and RefreshUserId check.
	/// </summary>
	public bool IsStatisticsDisabled { get { return !Singleton<BuildSettings>.Instance.StatisticsCollection;} }
	
	public void Init()
	{
		if (IsStatisticsDisabled)
			return;
	
		gaTracker.trackingCode = BuildConfigurator.Instance.Common.GoogleAnalyticsApiKey;
		gaTracker.bundleIdentifier = BuildConfigurator.Instance.GetBundleId();
		gaTracker.bundleVersion = BraviNor.PlatformUtils.Common.GetAppVersionString();
		// Dry run is switched on exactly when Google Analytics is disabled in the build
		// configuration.
		gaTracker.SetDryRun(!BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled);
		gaTracker.SetUserIDOverride(PlayerData.UserId);

		// The first-launch event is sent before the ordinary launch event, and then the
		// once-per-day snapshot is attempted.
		if (Bravinor.ConsoleUtils.Instance.IsFirstLaunch)
			RegisterFirstLaunch();
		RegisterLaunch();
		RegisterDailyValues();
	}

	/// <summary>
	/// Re-applies PlayerData.UserId after it changes; it checks only GoogleAnalyticsEnabled, not
	/// IsStatisticsDisabled.
	/// </summary>
	public void RefreshUserId()
	{
		if (BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled)
			gaTracker.SetUserIDOverride(PlayerData.UserId);
	}

	/// <summary>
	/// Runs for every hit: custom dimension 1 is set only when the PlayerPrefs key PurchasesCount
	/// is above zero, and otherwise the hit has no custom dimension.
	/// </summary>
	public void SetGADimensions(EventHitBuilder builder)
	{
		if (PlayerPrefs.GetInt("PurchasesCount", 0) > 0)
			builder.SetCustomDimension(1, "0");
	}

	public void RegisterFirstLaunch()
	{
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("GameFirstLaunch", "0", "0");
	}
	
	public void RegisterLaunch()
	{
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("GameLaunch", "0", PlayerData.DaysFromFirstLaunch);
	}

	public void RegisterTutorialStepCompleted(int step)
	{
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("TutorialStepCompleted", step.ToString(), "0");
	}

	public void RegisterMissionsUnlocked() {
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("MissionsUnlocked", 
			PlayerData.DaysFromFirstLaunch.ToString(), 
			PlayerData.ArcadePlaysCount.ToString());
	}

	public void RegisterHellUnlocked() {
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("HellUnlocked", 
			PlayerData.DaysFromFirstLaunch.ToString(), 
			PlayerData.ArcadePlaysCount.ToString());
	}

	public void RegisterTaskCompleted(string taskId) {
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("TaskCompleted", 
			taskId,
			PlayerData.DaysFromFirstLaunch.ToString());
	}

	public void RegisterArcadeStarted()
	{
		if (IsStatisticsDisabled)
			return;

		// One start yields three events, split by day, by theme id and by player id.
		RegisterGAEvent("ArcadeStarted", PlayerData.DaysFromFirstLaunch.ToString(), "0");
		RegisterGAEvent("ArcadeStartedTheme", PlayerData.DefaultThemeId, "0");
		RegisterGAEvent("ArcadeStartedPlayer", PlayerData.DefaultPlayerId, "0");
	}

	public void RegisterHellStarted()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("HellStarted", PlayerData.DaysFromFirstLaunch.ToString(), "0");
		RegisterGAEvent("HellStartedTheme", PlayerData.DefaultThemeId, "0");
		RegisterGAEvent("HellStartedPlayer", PlayerData.DefaultPlayerId, "0");
	}

	public void RegisterMissionsOpened()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("MissionsOpened", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	public void RegisterMissionStarted(string missionId)
	{
		if (IsStatisticsDisabled)
			return;
		// The ByDay event swaps action and label relative to MissionStarted, so the same start can
		// be grouped by day first or by mission first.
		RegisterGAEvent("MissionStartedByDay", PlayerData.DaysFromFirstLaunch.ToString(), missionId);

		RegisterGAEvent("MissionStarted", missionId, PlayerData.DaysFromFirstLaunch.ToString());
		RegisterGAEvent("MissionStartedTheme", missionId, PlayerData.DefaultThemeId);
		RegisterGAEvent("MissionStartedPlayer", missionId, PlayerData.DefaultPlayerId);

	}

	public void RegisterArcadeResult(int result, int collectedCoins)
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("ArcadeResult", result.ToString(), "0");
		RegisterGAEvent("ArcadeResultByDay", PlayerData.DaysFromFirstLaunch.ToString(), result.ToString());
		// Per-count breakdowns are sent only up to 100 plays; with ArcadePlaysCount 101 this event
		// is skipped, while the total-count event still depends on its own limit.
		if (PlayerData.ArcadePlaysCount <= 100) {
			RegisterGAEvent("ArcadeResultByPlayCount", PlayerData.ArcadePlaysCount.ToString(), result.ToString());
		}

		if (PlayerData.TotalPlaysCount <= 100) {
			RegisterGAEvent("ArcadeResultByTotalCount", PlayerData.TotalPlaysCount.ToString(), result.ToString());
		}
		RegisterGAEvent("ArcadeResultCoins", collectedCoins.ToString(), "0");
	}

	public void RegisterHellResult(int result, int collectedCoins)
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("HellResult", result.ToString(), "0");
		RegisterGAEvent("HellResultByDay", PlayerData.DaysFromFirstLaunch.ToString(), result.ToString());
		if (PlayerData.HellPlaysCount <= 100) {
			RegisterGAEvent("HellResultByPlayCount", PlayerData.HellPlaysCount.ToString(), result.ToString());
		}
		RegisterGAEvent("HellResultCoins", collectedCoins.ToString(), "0");
	}

	public void RegisterMissionSuccess(string missionId, int tries)
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("MissionCompleted", missionId, PlayerData.DaysFromFirstLaunch.ToString());
		RegisterGAEvent("MissionCompletedTries", missionId, tries.ToString());

	}

	public void RegisterMissionFail(string missionId, LoseCause dieCause, int dieRing)
	{
		if (IsStatisticsDisabled)
			return;
		// The lose cause is sent as its enum name through ToString.
		RegisterGAEvent("MissionFailed", missionId, dieCause.ToString());
		RegisterGAEvent("MissionFailedRing", missionId, dieRing.ToString());
	}

	public void RegisterPlayersOpened()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("PlayersOpened", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	public void RegisterPlayerPurchase(string playerId, bool fromRecommend)
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("PlayerPurchased", playerId, fromRecommend ? "FromRecommend" : "Normal");
		RegisterGAEvent("PlayerPurchasedDay", playerId, PlayerData.DaysFromFirstLaunch.ToString());
	}

	public void RegisterThemesOpened()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("ThemesOpened", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	public void RegisterThemePurchase(string themeId)
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("ThemePurchasedDay", themeId, PlayerData.DaysFromFirstLaunch.ToString());
	}

	public void RegisterDailyRewardActivated()
	{
		if (IsStatisticsDisabled)
			return;

		RegisterGAEvent("DailyRewardActivated", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	public void RegisterHelpOpened()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("HelpOpened", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	public void RegisterRatePopupOpened()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("RatePopupOpened", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	public void RegisterSubscriptionPopupOpened(string mode) {
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("SubscriptionPopupOpened", mode, PlayerData.DaysFromFirstLaunch.ToString());
	}

	public void RegisterCrossPromoPopupOpened(string blockId, string mode) {
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("CrossPromoPopupOpened", blockId, mode);

	}
	public void RegisterCrossPromoPopupClicked(string blockId) {
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("CrossPromoPopupClicked", blockId, PlayerData.DaysFromFirstLaunch.ToString());
	}

	public void RegisterRateClicked()
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("RateClicked", PlayerData.DaysFromFirstLaunch.ToString(), "0");
	}

	/// <summary>
	/// Sends a snapshot of the player's totals at most once per day number, gated by the stored
	/// DailyCoinsDay; besides the day checks, only RegisterGAEvent's GoogleAnalyticsEnabled check
	/// applies here.
	/// </summary>
	public void RegisterDailyValues()
	{
		// Day 0 or a negative day never produces a snapshot.
		if (PlayerData.DaysFromFirstLaunch <= 0) 
			return;
		// Example: with DailyCoinsDay 3 on day 5, six events labelled with day 5 are sent and 5 is
		// stored, so a second call on day 5 returns here.
		if (PlayerData.DaysFromFirstLaunch <= PlayerData.DailyCoinsDay)
			return;

		RegisterGAEvent("DailyCoins", PlayerData.DaysFromFirstLaunch.ToString(), PlayerData.CoinsCount);
		RegisterGAEvent("DailyArcadePlays", PlayerData.DaysFromFirstLaunch.ToString(), PlayerData.ArcadePlaysCount);
		RegisterGAEvent("DailyHellPlays", PlayerData.DaysFromFirstLaunch.ToString(), PlayerData.HellPlaysCount);
		RegisterGAEvent("DailyTotalPlays", PlayerData.DaysFromFirstLaunch.ToString(), PlayerData.TotalPlaysCount);
		RegisterGAEvent("DailyArcadeRecord", PlayerData.DaysFromFirstLaunch.ToString(), PlayerData.ArcadeRecordScore);
		RegisterGAEvent("DailyHellRecord", PlayerData.DaysFromFirstLaunch.ToString(), PlayerData.HellRecordScore);
		PlayerData.DailyCoinsDay = PlayerData.DaysFromFirstLaunch;
	}

	public void RegisterPurchaseClicked(string itemId)
	{
		if (IsStatisticsDisabled)
			return;
		RegisterGAEvent("ItemClicked", itemId, PlayerData.DaysFromFirstLaunch);
	}

	/// <summary>
	/// Non-subscription items are registered with ConsoleUtils before validation; everything else
	/// waits for ValidatePurchase's callback, run as a coroutine on this object.
	/// </summary>
	public void RegisterPurchaseCompleted(InAppManager.PurchaseResultData result) {
		string itemId = result.Item.ToString();

		if (result.Info.Type != UnityEngine.Purchasing.ProductType.Subscription)
			Bravinor.ConsoleUtils.Instance.RegisterInApp(itemId, result.Info.DefaultPriceInt, result.Receipt, result.Signature);

		StartCoroutine(Bravinor.ConsoleUtils.Instance.ValidatePurchase(result.Receipt, result.Signature, valid => {
			if (!valid)
				return;

			// The counter grows only for validated non-subscription items, and it grows even when
			// statistics are disabled, because that check comes after it.
			if (result.Info.Type != UnityEngine.Purchasing.ProductType.Subscription)
				PlayerData.PurchasesCount++;

			if (IsStatisticsDisabled)
				return;

			// A missing transaction id becomes a fresh lowercase GUID, so the transaction and its
			// item still share one id.
			string transId = result.TransactionId;
			if (string.IsNullOrEmpty(transId))
				transId = Guid.NewGuid().ToString().ToLower();

			if (BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled) {
				// Revenue is the localized price, with tax and shipping at zero; the item is
				// logged with quantity 1 under the same transaction id.
				gaTracker.LogTransaction(transId, "Store", (float)result.Info.LocalizedPrice, 
					0, 0, result.Info.LocalizedCurrency);
				gaTracker.LogItem(transId, itemId, itemId, string.Empty,
					(float)result.Info.LocalizedPrice, 1, result.Info.LocalizedCurrency);

				RegisterGAEvent("ItemPurchased", itemId, PlayerData.DaysFromFirstLaunch);
				RegisterGAEvent("ItemPurchasedDay", PlayerData.DaysFromFirstLaunch.ToString(), itemId);
				// The FT_ events fire when PurchasesCount equals 1, i.e. for the first counted
				// purchase.
				if (PlayerData.PurchasesCount == 1) {
					RegisterGAEvent("FT_ItemPurchased", itemId, PlayerData.DaysFromFirstLaunch);
					RegisterGAEvent("FT_ItemPurchasedDay", PlayerData.DaysFromFirstLaunch.ToString(), itemId);
				}
            }

        }));
    }

    /// <summary>
    /// Integer labels are converted to strings and passed to the string overload.
    /// </summary>
    void RegisterGAEvent(string eventCategory, string eventAction, int eventLabel) {
        RegisterGAEvent(eventCategory, eventAction, eventLabel.ToString());
    }

    void RegisterGAEvent(string eventCategory, string eventAction, string eventLabel)
    {
		if (!BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled)
			return;
        EventHitBuilder builder = new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel);
        SetGADimensions(builder);
        gaTracker.LogEvent(builder);
    }

    /// <summary>
    /// Adds a Day entry when the day number is zero or more; a null argument yields a new
    /// dictionary, and Dictionary.Add throws if Day is already present.
    /// </summary>
    Dictionary<string, string> AddDayToParams(Dictionary<string, string> param) {
        if (param == null)
            param = new Dictionary<string, string>();
        int day = PlayerData.DaysFromFirstLaunch;
        if (day >= 0)
            param.Add("Day", day.ToString());
        return param;
    }
}
