using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the service jobs rest on: config fallback, weighted picks, once a day, rate timing,
/// notification times and the fullscreen ad interval.
/// </summary>
public class ServicesRulesTests
{
	private static ServerConfig.ServerConfigDO Config => TestGame.Get<ServerConfig>().Config;

	[Fact]
	public void PartialConfigKeepsDefaultsAndABrokenOneIsNeitherAppliedNorCached()
	{
		var server = Directory.CreateTempSubdirectory("config-server-").FullName;
		var file = Path.Combine(server, "config.json");
		File.WriteAllText(file, "{\"Game\": {\"RateGamePlaysCount\": 7}}");
		ServicesTests.ServeConfig(server + Path.DirectorySeparatorChar);
		using var game = RunPlayer.OnMainScreen();
		Assert.Equal(7, Config.Game.RateGamePlaysCount);
		Assert.Equal(4, Config.Game.RateGameShowMaxCount);
		Assert.Equal(200, Config.CrossPromo.RewardCoins);

		File.WriteAllText(file, "{\"Game\": {\"RateGamePlaysCount\": ");
		game.Relaunch();
		game.Run("wait 1");
		Assert.True(TestGame.Get<ServerConfig>().ConfigUpdated);
		Assert.Equal(5, Config.Game.RateGamePlaysCount);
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
		var server = Directory.CreateTempSubdirectory("config-server-").FullName;
		var blocks = new[] { ("A", 1), ("B", 3), ("NoBanner", 50), ("Clicked", 50) };
		foreach (var (id, _) in blocks.Where(b => b.Item1 != "NoBanner"))
		{
			File.Copy(Path.Combine(ServicesTests.ConfigServerFolder(), "cat1.png"), Path.Combine(server, id + ".png"));
		}
		File.WriteAllText(Path.Combine(server, "config.json"), "{\"CrossPromo\": {\"Blocks\": [" + string.Join(", ", blocks.Select(b =>
			$"{{\"BlockId\": \"{b.Item1}\", \"GameId\": \"{b.Item1}\", \"Chance\": {b.Item2}, \"Link\": \"https://games.example/{b.Item1}\", \"Image\": \"{ServicesTests.ConfigUrl}{b.Item1}.png\"}}")) + "]}}");
		ServicesTests.ServeConfig(server + Path.DirectorySeparatorChar);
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
		List<string> Picks(int count) => Enumerable.Range(0, count).Select(_ => { var id = Open(); game.Run("back", "wait 0.5"); return id; }).ToList();
		var weighted = Picks(200);
		Assert.Equal(new[] { "A", "B" }, weighted.Distinct().OrderBy(id => id));
		Assert.InRange(weighted.Count(id => id == "A"), 30, 70);
		while (Open() != "A")
		{
			game.Run("back", "wait 0.5");
		}
		game.Run("click CrossPromoPopup.OnOpenClicked", "wait 1");
		Assert.Equal(new[] { "B" }, Picks(10).Distinct());
		Open();
		game.Run("click CrossPromoPopup.OnOpenClicked", "wait 1");
		Assert.Contains("CrossPromoButton is inactive", game.Run("click MainScreen.OnCrossPromoButtonClicked"));
		Directory.Delete(server, true);
	}

	[Fact]
	public void DailyPrizeIsPickedByChanceOncePerDayAndOwnedItemsBecomeCoins()
	{
		using var game = RunPlayer.OnMainScreen();
		var daily = TestGame.Get<DailyRewardManager>();
		var total = daily.Prizes.Sum(p => p.Chance);
		var picks = Enumerable.Range(0, 2000).Select(_ => daily.GetCurrentDayPrize()).ToList();
		foreach (var prize in daily.Prizes)
		{
			Assert.InRange(picks.Count(p => p == prize) / 2000f, prize.Chance / total - 0.04f, prize.Chance / total + 0.04f);
		}

		PlayerData.SetPlayerPurchased("GreenBall");
		PlayerData.SetThemePurchased("BlueSimple");
		game.Relaunch();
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
		var server = Directory.CreateTempSubdirectory("config-server-").FullName;
		var file = Path.Combine(server, "config.json");
		File.WriteAllText(file, "{\"Game\": {\"FSAdDelay\": [10, 20, 30]}}");
		ServicesTests.ServeConfig(server + Path.DirectorySeparatorChar);
		using var game = RunPlayer.OnMainScreen();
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
		Assert.Equal(new[] { 10, 10, 20, 30, 30 }, new[] { -1, 0, 1, 2, 9 }.Select(Interval));
		File.WriteAllText(file, "{\"Game\": {\"FSAdDelay\": []}}");
		Assert.Equal(60, Interval(1));
		Directory.Delete(server, true);
	}
}
