using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
		var server = Directory.CreateTempSubdirectory("t3-config-").FullName;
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
		using var game = RunPlayer.OnMainScreen();
		var server = TestGame.Get<ServerConfig>();
		server.Config.CrossPromo.Blocks = new[] { ("A", 1f), ("B", 3f), ("NoBanner", 50f), ("Clicked", 50f) }
			.Select(b => new ServerConfig.CrossPromoBlockDO { BlockId = b.Item1, GameId = b.Item1, Chance = b.Item2 }).ToList();
		server.CrossPromoBanners.Clear();
		foreach (var id in new[] { "A", "B", "Clicked" })
		{
			server.CrossPromoBanners[id] = SceneTools.BlankSprite;
		}
		server.CrossPromoBanners["NoBanner"] = null;
		PlayerData.SetCrossPromoGameClicked("Clicked");

		var popup = ViewManager.GetPopup<CrossPromoPopup>();
		var selected = typeof(CrossPromoPopup).GetField("selectedBlock", BindingFlags.Instance | BindingFlags.NonPublic);
		Dictionary<string, int> Picks(int count)
		{
			var picks = new Dictionary<string, int>();
			for (var i = 0; i < count && popup.IsReadyToShow(); i++)
			{
				var id = ((ServerConfig.CrossPromoBlockDO)selected.GetValue(popup)).BlockId;
				picks[id] = picks.GetValueOrDefault(id) + 1;
				selected.SetValue(popup, null);
			}
			return picks;
		}
		var weighted = Picks(1000);
		Assert.Equal(new[] { "A", "B" }, weighted.Keys.OrderBy(k => k));
		Assert.InRange(weighted["A"], 200, 300);
		PlayerData.SetCrossPromoGameClicked("A");
		Assert.Equal(new[] { "B" }, Picks(10).Keys);
		PlayerData.SetCrossPromoGameClicked("B");
		Assert.False(popup.IsReadyToShow());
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

		Assert.False(daily.IsRewardGivenForCurrentDay);
		daily.IsRewardGivenForCurrentDay = true;
		Assert.True(daily.IsRewardGivenForCurrentDay);
		PlayerData.DailyRewardDay = DateTime.Now.AddDays(-1).DayOfYear;
		Assert.False(daily.IsRewardGivenForCurrentDay);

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
	public void NotificationFallingAtNightMovesToNineInTheMorning()
	{
		using var game = RunPlayer.OnMainScreen();
		var check = typeof(NotificationManager).GetMethod("CheckLocalTime", BindingFlags.Instance | BindingFlags.NonPublic);
		var tomorrow = DateTime.Today.AddDays(1);
		foreach (var (due, sent) in new[]
		{
			(tomorrow.AddHours(14), tomorrow.AddHours(14)),
			(tomorrow.AddHours(8.5), tomorrow.AddHours(9)),
			(tomorrow.AddHours(21.25), tomorrow.AddHours(33)),
			(tomorrow.AddHours(23.5), tomorrow.AddHours(33)),
		})
		{
			var delay = (int)check.Invoke(TestGame.Get<NotificationManager>(), new object[] { (int)(due - DateTime.Now).TotalSeconds });
			Assert.InRange((DateTime.Now.AddSeconds(delay) - sent).TotalSeconds, -2, 2);
		}
	}

	[Fact]
	public void FullscreenAdIntervalFollowsTheDaysSinceFirstLaunchClampedToItsList()
	{
		using var game = RunPlayer.OnMainScreen();
		int Interval(int days)
		{
			PlayerPrefsUtils.SetDateTime("first_launch_date", DateTime.Now.AddDays(-days));
			var ads = new GameObject("Ads").AddComponent<AdsController>();
			return new[] { 10, 20, 30, 60 }.First(s =>
			{
				PlayerData.AdLastTime = DateTime.Now.AddSeconds(-s - 1);
				return ads.IsTimeForNewFSAd;
			});
		}
		Config.Game.FSAdDelay = new[] { 10, 20, 30 };
		Assert.Equal(new[] { 10, 10, 20, 30, 30 }, new[] { -1, 0, 1, 2, 9 }.Select(Interval));
		Config.Game.FSAdDelay = new int[0];
		Assert.Equal(60, Interval(1));
	}
}
