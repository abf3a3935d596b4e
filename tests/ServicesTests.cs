/*
 * Each test launches to the main screen, drives popups with game.Run commands and checks the dump
 * text, saved PlayerData and the lines the ads, store, browser, Play Games and notification
 * modules write to the console. The constructor sends Console.Out into a StringWriter, and Dispose
 * restores it and turns purchase acceptance back off. Because xUnit makes a new instance per test,
 * each log holds only its own test's lines. LostRun ends whole runs so the popups that come
 * between runs get their turn.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using AppodealAds.Unity.Api;
using BraviNor.PlatformUtils;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static RunPlayer;

/// <summary>
/// What ends in a service stand-in: store, ads, daily reward, rate, subscription, config
/// server, cross promotion, leaderboards and notifications. Debug logs (the stand-ins' output) are
/// captured per test.
/// </summary>
public class ServicesTests : IDisposable
{
	/// <summary>
	/// This is the config address the game asks for; ServeConfig maps it to a local folder, and
	/// served image URLs are built on it.
	/// </summary>
	internal const string ConfigUrl = "https://games.example/services/projects/circle/data/v120/config/gp/";

	private readonly StringWriter log = new StringWriter();
	private readonly TextWriter console = Console.Out;

	public ServicesTests()
	{
		Console.SetOut(log);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		UnityPurchasing.TestAcceptsPurchases = false;
	}

	/// <summary>
	/// One run (tutorial done) that an enemy ends with the given score, reached in god mode (a developer
	/// build); the continue is declined. Returns the dump back on the main screen.
	/// </summary>
	private static string LostRun(int score = 0, string button = "OnMainArcadeClicked")
	{
		// God mode is only needed to reach a score. With score 0, Lose's Play gets no frames and
		// checks its condition once, so the run goes straight to dying.
		Start(button, godMode: score > 0);
		return Lose(score);
	}

	/// <summary>Serves the config server from a folder: the repo's stand-in, or another.</summary>
	internal static void ServeConfig(string folder = null)
	{
		// The value is a "URL=folder" pair; a null folder means the repo's config server folder.
		Environment.SetEnvironmentVariable("WWW_URL_REWRITE", ConfigUrl + "=" + (folder ?? ConfigServerFolder()));
	}

	/// <summary>The repo's stubs/config-server, found from this source file.</summary>
	internal static string ConfigServerFolder([CallerFilePath] string source = "") =>
		Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "stubs", "config-server")) + Path.DirectorySeparatorChar;

	[Fact]
	public void StoreDeclinesRefusesOfflineRestoresAndAcceptsOnlyForTheTest()
	{
		using var game = OnMainScreen();
		const string error = "MessageText: Something went wrong";
		// Purchases are refused by default, so no ads, player item 4 and the subscription each end
		// in the error message.
		Assert.Contains(error, game.Run("click MainScreen.OnNoAdsClicked", "wait 1", "dump"));
		game.Run("click MessagePopup.OnCloseClicked", "wait 1", "click MainScreen.OnThemesClicked", "wait 1",
			"click ThemesPopup.OnPlayersTabClicked", "click PlayerItem#4.OnClick", "wait 1");
		Assert.Contains(error, game.Run("click PlayerPurchasePopup.OnIAPPurchaseClicked", "wait 1", "dump"));
		game.Run("click MessagePopup.OnCloseClicked", "wait 1", "click PlayerPurchasePopup.OnCloseClicked", "wait 1",
			"click ThemesPopup.OnCloseClicked", "wait 1", "click MainScreen.OnSubscribeClicked", "wait 1");
		Assert.Contains(error, game.Run("click SubscriptionDiamondPopup.OnIAPPurchaseClicked", "wait 1", "dump"));
		// While offline, the same purchase reports the missing connection instead of the generic
		// error.
		game.Run("click MessagePopup.OnCloseClicked", "wait 1", "offline");
		Assert.Contains("MessageText: No internet connection.", game.Run("click SubscriptionDiamondPopup.OnIAPPurchaseClicked", "wait 1", "dump"));
		game.Run("click MessagePopup.OnCloseClicked", "wait 1", "click SubscriptionDiamondPopup.OnCloseClicked", "wait 1", "online",
			"click MainScreen.OnSettingsClicked", "wait 1");
		// The Google Play build has no restore call of its own, so the restore reports the error.
		Assert.Contains(error, game.Run("click SettingsPopup.OnRestoreClicked", "wait 1", "dump"));
		game.Run("click MessagePopup.OnCloseClicked", "wait 1", "click SettingsPopup.OnCloseClicked", "wait 1");
		Assert.True(PlayerData.AdsEnabled && !PlayerData.IsPlayerPurchased("Taxi") && !TestGame.Get<ShopManager>().IsSubscriptionDiamondActive);

		UnityPurchasing.TestAcceptsPurchases = true;
		Assert.Contains("MessageText: Thank you for your purchase!", game.Run("click MainScreen.OnNoAdsClicked", "wait 1", "dump"));
		Assert.False(PlayerData.AdsEnabled);
		Assert.False(Appodeal.BannerVisible);
		// The no-ads button is inactive once bought, so a second click is dropped.
		Assert.Contains("NoAdsButton is inactive", game.Run("click MessagePopup.OnCloseClicked", "wait 1", "click MainScreen.OnNoAdsClicked"));
		game.Run("click MainScreen.OnThemesClicked", "wait 1", "click ThemesPopup.OnPlayersTabClicked", "click PlayerItem#4.OnClick", "wait 1");
		Assert.Contains("Thank you for your purchase!", game.Run("click PlayerPurchasePopup.OnIAPPurchaseClicked", "wait 2", "dump"));
		Assert.True(PlayerData.IsPlayerPurchased("Taxi"));
		Assert.Equal("Taxi", PlayerData.DefaultPlayerId);
		game.Run("click MessagePopup.OnCloseClicked", "wait 1", "click ThemesPopup.OnCloseClicked", "wait 1", "click MainScreen.OnSubscribeClicked", "wait 1");
		// The coins read 200, the subscription reward alone, since none of the purchases before it
		// gave coins.
		var subscribed = game.Run("click SubscriptionDiamondPopup.OnIAPPurchaseClicked", "wait 2", "click MessagePopup.OnCloseClicked", "wait 2", "dump");
		Assert.Contains("popup SubscriptionRewardPopup", subscribed);
		Assert.Contains("RewardCoinsText: 200", subscribed);
		Assert.Contains("CoinsText: 200", subscribed);
		Assert.True(TestGame.Get<ShopManager>().IsSubscriptionDiamondActive);
		Assert.Contains("SubscribeButton is inactive", game.Run("click SubscriptionRewardPopup.OnCloseClicked", "wait 1", "click MainScreen.OnSubscribeClicked"));
	}

	/// <summary>
	/// Marks today's reward as taken so the daily reward popup stays out of tests about other
	/// popups.
	/// </summary>
	private static void DailyRewardTaken()
	{
		PlayerData.DailyRewardDay = DateTime.Now.DayOfYear;
	}

	private static string CloseRecord(TestGame game)
	{
		return game.Run("click RecordPopup.OnCloseClicked", "wait 1", "dump");
	}

	[Fact]
	public void DailyRewardAfterThreePlaysSpinsTwiceWithTheVideoThenComesTomorrow()
	{
		using var game = OnMainScreen();
		// With one play counted, the next run (the second play) brings no daily reward popup and
		// the one after (the third play) does.
		PlayerData.TotalPlaysCount = 1;
		Assert.DoesNotContain("popup DailyRewardPopup", LostRun());
		Assert.Contains("popup DailyRewardPopup", LostRun());
		Assert.Contains("BackCloseButton is disabled", game.Run("click DailyRewardPopup.OnBackClicked"));
		// The prize popup shows the prize, and the coins grow by it (or the item is owned).
		void Spin()
		{
			var coins = PlayerData.CoinsCount;
			var dump = game.Run("click DailyRewardPopup.OnPlayClicked", "wait 6", "dump", "wait 1");
			Assert.Contains("popup DailyRewardPrizePopup", dump);
			var prize = Regex.Match(dump, @"RewardCoinsText: (\d+)");
			// A coin prize must raise the coins by its amount; a prize without coin text must have
			// become an owned item.
			Assert.True(prize.Success ? PlayerData.CoinsCount == coins + int.Parse(prize.Groups[1].Value)
				: PlayerData.IsPlayerPurchased("GreenBall") || PlayerData.IsThemePurchased("BlueSimple"));
		}
		Spin();
		// One more closes the prize popup and logs an Appodeal show call before the second spin;
		// after that spin the button goes inactive.
		Assert.DoesNotContain("popup DailyRewardPrizePopup", game.Run("click DailyRewardPrizePopup.OnOneMoreClicked", "wait 1", "dump"));
		Assert.Contains("Appodeal: show 4", log.ToString());
		Spin();
		Assert.Contains("OneMoreTimeButton is inactive", game.Run("click DailyRewardPrizePopup.OnOneMoreClicked"));
		Assert.DoesNotContain("dropped", game.Run("wait 1", "click DailyRewardPrizePopup.OnCloseClicked", "wait 1", "click DailyRewardPopup.OnBackClicked"));
		Assert.DoesNotContain("popup Daily", game.Run("wait 1", "dump"));

		// On the same day there is no popup; setting the reward day to yesterday brings it back.
		game.Relaunch();
		Assert.DoesNotContain("popup DailyRewardPopup", game.Run("wait 2", "dump"));
		PlayerData.DailyRewardDay = DateTime.Now.AddDays(-1).DayOfYear;
		game.Relaunch();
		Assert.Contains("popup DailyRewardPopup", game.Run("wait 2", "dump"));
	}

	[Fact]
	public void RatePopupAfterARecordOnceEnoughPlaysThenAnotherDayOrNeverAfterRating()
	{
		// A developer build allows the god mode that LostRun needs to reach a score.
		using var game = OnMainScreen("DeveloperBuild");
		DailyRewardTaken();
		// With the default RateGamePlaysCount of 5, the first run makes 4 plays and shows nothing.
		// The second makes 5 and shows the popup after its record.
		PlayerData.TotalPlaysCount = 3;
		LostRun(1);
		Assert.DoesNotContain("popup RateGamePopup", CloseRecord(game));
		LostRun(2);
		Assert.Contains("popup RateGamePopup", CloseRecord(game));
		game.Run("wait 1", "click RateGamePopup.OnCloseClicked", "wait 1");
		// Closed on the same day, the popup waits; moved a day back, it comes again; once rated,
		// it never returns.
		LostRun(3);
		Assert.DoesNotContain("popup RateGamePopup", CloseRecord(game));
		PlayerData.RateGameTime = DateTime.Now.AddDays(-1);
		LostRun(4);
		Assert.Contains("popup RateGamePopup", CloseRecord(game));
		Assert.DoesNotContain("popup RateGamePopup", game.Run("wait 1", "click RateGamePopup.OnRateClicked", "wait 1", "dump"));
		Assert.Contains("Application.OpenURL: market://details?id=com.privito.circle", log.ToString());
		LostRun(5);
		Assert.DoesNotContain("popup RateGamePopup", CloseRecord(game));
	}

	[Fact]
	public void SubscriptionPopupFromItsButtonAndByItselfAfterTenPlaysButNotOnAFirstLaunch()
	{
		using var game = OnMainScreen();
		var popup = game.Run("click MainScreen.OnSubscribeClicked", "wait 1", "dump");
		Assert.Contains("DescriptionText: No ads, special players and themes, and 200 coins every day.", popup);
		Assert.Contains("IAPPriceText: Free trial, then", popup);
		game.Run("click SubscriptionDiamondPopup.OnCloseClicked", "wait 1");
		DailyRewardTaken();
		// This run is the tenth play but still on the first launch, so no popup; after a relaunch
		// the next run shows it.
		PlayerData.TotalPlaysCount = 9;
		Assert.DoesNotContain("popup SubscriptionDiamondPopup", LostRun());
		game.Relaunch();
		game.Run("wait 1");
		Assert.Contains("popup SubscriptionDiamondPopup", LostRun());
	}

	[Fact]
	public void ServerConfigIsDownloadedAndCachedElseTheCacheElseDefaults()
	{
		using var game = OnMainScreen();
		Assert.Equal(5, TestGame.Get<ServerConfig>().Config.Game.RateGamePlaysCount);
		Assert.Equal(200, TestGame.Get<ServerConfig>().Config.CrossPromo.RewardCoins);

		// The served config changes the two values to 6 and 150, and its raw text is cached under
		// "ServerConfig".
		ServeConfig();
		game.Relaunch();
		var served = File.ReadAllText(Path.Combine(ConfigServerFolder(), "config.json"));
		Assert.Contains("CrossPromoButtonText: +150", game.Run("wait 1", "dump"));
		Assert.Equal(6, TestGame.Get<ServerConfig>().Config.Game.RateGamePlaysCount);
		Assert.Equal(served, PlayerPrefs.GetString("ServerConfig"));

		// Without a server, the cache from the last launch supplies 6 and 150.
		TestGame.NoConfigServer();
		game.Relaunch();
		game.Run("wait 1");
		Assert.True(TestGame.Get<ServerConfig>().ConfigUpdated);
		Assert.Equal(6, TestGame.Get<ServerConfig>().Config.Game.RateGamePlaysCount);
		Assert.Equal(150, TestGame.Get<ServerConfig>().Config.CrossPromo.RewardCoins);
	}

	[Fact]
	public void CrossPromoButtonOpensEachGameOnceForItsCoins()
	{
		// The config is served before the first launch so the cross promotion button is there from
		// the start.
		ServeConfig();
		using var game = OnMainScreen();
		Assert.Contains("CrossPromoButtonText: +150", game.Run("dump"));
		var popup = game.Run("click MainScreen.OnCrossPromoButtonClicked", "wait 1", "dump");
		Assert.Contains("Description: Install this game and get 150 coins!", popup);
		game.Run("click CrossPromoPopup.OnOpenClicked", "wait 1");
		Assert.Contains("CoinsText: 150", game.Run("dump"));
		// The second open shows another game, whose coins bring the total to 300. With both opened
		// the button goes inactive, and after a relaunch it is gone.
		game.Run("click MainScreen.OnCrossPromoButtonClicked", "wait 1", "click CrossPromoPopup.OnOpenClicked", "wait 1");
		var text = log.ToString();
		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=com.example.catratgo", text);
		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=com.privito.miningGunz", text);
		var after = game.Run("dump", "click MainScreen.OnCrossPromoButtonClicked");
		Assert.Contains("CoinsText: 300", after);
		Assert.Contains("CrossPromoButton is inactive", after);
		game.Relaunch();
		Assert.DoesNotContain("CrossPromoButton", game.Run("wait 1", "dump"));
	}

	[Fact]
	public void LeaderboardsOpenAndArcadeAndHellScoresAreReported()
	{
		// HellUnlocked gives the Hell button; the developer build allows god mode for the scores.
		using var game = OnMainScreen("HellUnlocked", "DeveloperBuild");
		game.Run("click MainScreen.OnLeaderboardsClicked", "wait 1");
		Assert.Contains("PlayGames: ShowLeaderboardUI", log.ToString());
		LostRun(3, "OnSmallArcadeClicked");
		CloseRecord(game);
		LostRun(2, "OnMainHellClicked");
		Assert.Contains("PlayGames: ReportScore " + GPGSIds.leaderboard + " 3", log.ToString());
		Assert.Contains("PlayGames: ReportScore " + GPGSIds.leaderboard_hell + " 2", log.ToString());
	}

	[Fact]
	public void PauseAndQuitScheduleNotificationsAtDaytimeAndResumeCancelsThem()
	{
		using var game = OnMainScreen();
		var scheduled = AndroidNotificationsModuleImpl.Scheduled;
		game.Run("pause");
		// Pause schedules only id 1000; once daily rewards are activated, quit adds 2000.
		Assert.Equal(new[] { 1000 }, scheduled.Keys);
		game.Run("resume");
		Assert.Empty(scheduled);
		PlayerData.DailyRewardsActivated = true;
		game.Run("quit");
		Assert.Equal("Your daily reward is waiting for you!", scheduled[2000].Text);
		Assert.Equal("The rings miss you. Come back and beat your record!", scheduled[1000].Text);
		// Due at night, a notification is moved to 9:00 (the delay is whole seconds, so a second before it).
		foreach (var (id, days) in new[] { (2000, 1), (1000, 3) })
		{
			var due = DateTime.Now.AddDays(days);
			// A notification due at 22:30 moves to 9:00 the next day, one due at 7:00 moves to
			// 9:00 that day, and one due at 15:00 stays. The range allows for whole seconds and
			// test time.
			var sent = due.Hour >= 21 ? due.Date.AddDays(1).AddHours(9) : due.Hour < 9 ? due.Date.AddHours(9) : due;
			Assert.Equal("Time to play!", scheduled[id].Title);
			Assert.InRange((scheduled[id].FireTime - sent).TotalSeconds, -3, 1);
		}
	}

	[Fact]
	public void BannerOnTheMainScreenAndAFullscreenAdBetweenRunsByCountAndInterval()
	{
		using var game = OnMainScreen();
		Assert.True(Appodeal.BannerVisible);
		DailyRewardTaken();
		PlayerData.TotalPlaysCount = 3;
		// Counts the "Appodeal: show 1 " lines in the log so far.
		int Shown() => log.ToString().Split("Appodeal: show 1 ").Length - 1;
		// With 3 plays counted, the first run shows no ad, the second does, and the third comes
		// too soon after it. Setting the last ad 61 seconds back lets the fourth run show one.
		LostRun();
		Assert.Equal(0, Shown());
		Assert.Contains("screen MainScreen", LostRun());
		Assert.Equal(1, Shown());
		Assert.InRange((DateTime.Now - PlayerData.AdLastTime).TotalSeconds, 0, 30);
		LostRun();
		Assert.Equal(1, Shown());
		PlayerData.AdLastTime = DateTime.Now.AddSeconds(-61);
		LostRun();
		Assert.Equal(2, Shown());
	}
}
