/*
 * Each test changes saved data or a config.json in a fresh temporary folder, relaunches so the
 * services read it again, and reads their state back through TestGame.Get. Chance-based picks are
 * checked by drawing many times, with a tolerance around each weight's share.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the services rest on: config fallback, weighted picks, rate timing and the
/// fullscreen ad interval.
/// </summary>
public class ServicesRulesTests
{
	private static ServerConfig.ServerConfigDO Config => TestGame.Get<ServerConfig>().Config;

	/// <summary>A new temporary folder served as the config server, with that config.json.</summary>
	private static string ServeConfigFile(string json)
	{
		var server = Directory.CreateTempSubdirectory("config-server-").FullName + Path.DirectorySeparatorChar;
		File.WriteAllText(server + "config.json", json);
		ServicesTests.ServeConfig(server);
		return server;
	}

	[Fact]
	public void PartialConfigKeepsDefaultsAndABrokenOneIsNeitherAppliedNorCached()
	{
		// Only RateGamePlaysCount is served, so RateGameShowMaxCount and RewardCoins must keep
		// their defaults.
		var server = ServeConfigFile("{\"Game\": {\"RateGamePlaysCount\": 7}}");
		using var game = RunPlayer.OnMainScreen();
		Assert.Equal(7, Config.Game.RateGamePlaysCount);
		Assert.Equal(4, Config.Game.RateGameShowMaxCount);
		Assert.Equal(200, Config.CrossPromo.RewardCoins);

		// With this truncated JSON, the earlier 7 must stay both applied and in the PlayerPrefs
		// cache after the relaunch.
		File.WriteAllText(server + "config.json", "{\"Game\": {\"RateGamePlaysCount\": ");
		game.Relaunch();
		game.Run("wait 1");
		Assert.True(TestGame.Get<ServerConfig>().ConfigUpdated);
		Assert.Equal(7, Config.Game.RateGamePlaysCount);
		Assert.Contains("7", PlayerPrefs.GetString("ServerConfig"));

		TestGame.NoConfigServer();
		game.Relaunch();
		game.Run("wait 1");
		Assert.Equal(7, Config.Game.RateGamePlaysCount);
		Directory.Delete(server, true);
	}

	[Fact]
	public void CrossPromoPicksByChanceAmongLoadedGamesNotClickedYet()
	{
		// With weights A 1 and B 3, A should get about a quarter of 200 opens (50), checked as 30
		// to 70. NoBanner gets no image file and Clicked is marked clicked, so neither may appear.
		var blocks = new[] { ("A", 1), ("B", 3), ("NoBanner", 50), ("Clicked", 50) };
		var server = ServeConfigFile("{\"CrossPromo\": {\"Blocks\": [" + string.Join(", ", blocks.Select(b =>
			$"{{\"BlockId\": \"{b.Item1}\", \"GameId\": \"{b.Item1}\", \"Chance\": {b.Item2}, \"Image\": \"{ServicesTests.ConfigUrl}{b.Item1}.png\"}}")) + "]}}");
		foreach (var id in new[] { "A", "B", "Clicked" })
		{
			File.Copy(ServicesTests.ConfigServerFolder() + "cat1.png", server + id + ".png");
		}
		using var game = RunPlayer.OnMainScreen();
		PlayerData.SetCrossPromoGameClicked("Clicked");
		game.Relaunch();
		game.Run("wait 1");

		// The block whose popup the cross promotion button opens, by the analytics hit of that opening.
		string Open()
		{
			game.Run("click MainScreen.OnCrossPromoButtonClicked", "wait 0.5");
			return TestGame.Get<AnalyticsManager>().gaTracker.Hits.Last(h => h.EndsWith(" / Manual")).Split(" / ")[1];
		}
		var weighted = Enumerable.Range(0, 200).Select(_ => { var id = Open(); game.Run("back", "wait 0.5"); return id; }).ToList();
		Assert.Equal(new[] { "A", "B" }, weighted.Distinct().OrderBy(id => id));
		Assert.InRange(weighted.Count(id => id == "A"), 30, 70);
		Directory.Delete(server, true);
	}

	[Fact]
	public void DailyPrizeIsPickedByChanceAndOwnedItemsBecomeCoins()
	{
		using var game = RunPlayer.OnMainScreen();
		var daily = TestGame.Get<DailyRewardManager>();
		var total = daily.Prizes.Sum(p => p.Chance);
		var picks = Enumerable.Range(0, 2000).Select(_ => daily.GetCurrentDayPrize()).ToList();
		foreach (var prize in daily.Prizes)
		{
			// Each prize's share of 2000 draws must lie within 0.04 of its Chance over the total.
			Assert.InRange(picks.Count(p => p == prize) / 2000f, prize.Chance / total - 0.04f, prize.Chance / total + 0.04f);
		}

		PlayerData.SetPlayerPurchased("GreenBall");
		PlayerData.SetThemePurchased("BlueSimple");
		game.Relaunch();
		// Once the owned player and theme are read at launch, the prizes after the first three are
		// expected to give 100 coins instead of an item.
		var items = TestGame.Get<DailyRewardManager>().Prizes.Skip(3).ToList();
		Assert.All(items, p => Assert.True(p.PlayerPrize == null && p.ThemePrize == null && p.CoinsCount == 100));
	}

	[Fact]
	public void RatePopupWaitsForPlaysThenAnotherDayAndStopsAtItsShowLimit()
	{
		using var game = RunPlayer.OnMainScreen();
		var rate = ViewManager.GetPopup<RateGamePopup>();
		PlayerData.TotalPlaysCount = Config.Game.RateGamePlaysCount - 1;
		Assert.False(rate.IsTimeToShow());
		PlayerData.TotalPlaysCount++;
		var shows = 0;
		// The loop is capped at 10 shows in case the limit never stops it. Moving RateGameTime a
		// day back lets the next show come, unless its date equals DateTime.MaxValue's, in which
		// case it is left as is.
		for (; rate.IsTimeToShow() && shows < 10; shows++)
		{
			rate.Show();
			game.Run("wait 1", "click RateGamePopup.OnCloseClicked", "wait 1");
			Assert.False(rate.IsTimeToShow());
			if (PlayerData.RateGameTime.Date != DateTime.MaxValue.Date)
			{
				PlayerData.RateGameTime = DateTime.Now.AddDays(-1);
			}
		}
		Assert.Equal(Config.Game.RateGameShowMaxCount, shows);
	}

	[Fact]
	public void FullscreenAdIntervalFollowsTheDaysSinceFirstLaunchClampedToItsList()
	{
		var server = ServeConfigFile("{\"Game\": {\"FSAdDelay\": [10, 20, 30]}}");
		using var game = RunPlayer.OnMainScreen();
		// Sets the first launch that many days back, relaunches, and returns the first candidate s
		// for which an ad last shown s + 1 seconds ago is due. With an interval of 20, s = 10
		// fails and s = 20 passes.
		int Interval(int days)
		{
			PlayerPrefsUtils.SetDateTime("first_launch_date", DateTime.Now.AddDays(-days));
			game.Relaunch();
			game.Run("wait 1");
			return new[] { 10, 20, 30, 60 }.First(s =>
			{
				PlayerData.AdLastTime = DateTime.Now.AddSeconds(-s - 1);
				return TestGame.Get<AdsController>().IsTimeForNewFSAd;
			});
		}
		// Days -1 and 0 take the first entry, 1 and 2 the next ones, and 9 is clamped to the last.
		Assert.Equal(new[] { 10, 10, 20, 30, 30 }, new[] { -1, 0, 1, 2, 9 }.Select(Interval));
		File.WriteAllText(server + "config.json", "{\"Game\": {\"FSAdDelay\": []}}");
		// With an empty list, 31 seconds are not enough but 61 are; if no candidate passed, First
		// would throw.
		Assert.Equal(60, Interval(1));
		Directory.Delete(server, true);
	}
}
