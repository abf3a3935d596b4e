/*
 * Mission and arcade runs are played to their end through the static RunPlayer helpers. Each test
 * checks the in-run counters a mission shows (rings left, uncollected coins, level timer), how the
 * run ends and what is saved in PlayerData afterwards. PlayToWin is shared by the winning paths:
 * it plays with item collection until the run stops, then insists on a Finished run.
 */
using System.Linq;
using Xunit;
using static RunPlayer;

public class MissionTests
{
	private static string PlayToWin(float seconds = 60f)
	{
		Assert.True(Play(seconds, () => !Playing, collectItems: true));
		Assert.Equal(GameState.Finished, Game.GameState);
		// The extra second lets the end screen and popups appear before the dump.
		return Do("wait 1", "dump");
	}

	[Fact]
	public void RingsTillFinishCountDownToTheWinAndItsCoinsReward()
	{
		using var game = OnMainScreen("DeveloperBuild");
		StartMission(1, godMode: true);
		// Mission1 starts with 6 rings to go, and each ring passed lowers the count shown by one.
		Assert.Contains("RingsTillFinishText: 6", Do("dump"));
		Assert.True(Play(10f, () => Game.PlayerRingsTillFinish == 5));
		Assert.Contains("RingsTillFinishText: 5", Do("dump"));

		var screen = PlayToWin();
		Assert.Contains("screen MainScreen", screen);
		Assert.Contains("popup MissionsPopup", screen);
		Assert.Contains("popup MissionCompletedPopup", screen);
		// Winning returns to the main screen with the missions grid and the completion popup on
		// top. It pays 150 coins and marks Mission1 completed.
		Assert.Contains("RewardCoinsText: 150", screen);
		Assert.Equal(150, PlayerData.CoinsCount);
		Assert.True(PlayerData.IsMissionCompleted("Mission1"));
		// Takes the first MissionItem found in the missions popup's hierarchy. Its back image must
		// have taken the item's CompletedColor.
		var item = SceneTools.Hierarchy(ViewManager.GetPopup<MissionsPopup>().transform).Select(go => go.GetComponent<MissionItem>()).First(i => i != null);
		Assert.Equal(SceneTools.Get(item, "CompletedColor"), ((UnityEngine.UI.Image)SceneTools.Get(item, "BackImage")).color);
	}

	[Fact]
	public void CollectAllCoinsLosesOnARingLeftWithCoinsAndWinsWithEveryCoin()
	{
		using var game = OnMainScreen();
		StartMission(2);
		Assert.Contains("UncollectedCoinsText: 10", Do("dump"));
		// Without collecting, the run is expected to end on ring index 1, that is when leaving the
		// first ring with its coins still there.
		Assert.True(Play(10f, () => !Playing));
		Assert.Equal(1, Game.PlayerRing.IndexFromStart);
		Assert.Contains("popup ContinueGamePopup", Do("wait 1", "dump"));
		Decline();

		Do("back", "wait 1");
		StartMission(2);
		// Replaces the level's reward theme before playing. After the win BlueSimple is still not
		// owned, while ShieldBall is, and only the 10 collected coins are added.
		GameManager.LevelSettings.RewardTheme = ThemesPlayersManager.Instance.Themes.Single(t => t.ThemeId == "BlueSimple");
		var final = FinalHole();
		// The final hole stays locked while the player reaches its ring; it is expected to open
		// only after the winning collection.
		Assert.True(Play(60f, () => Game.PlayerRing == final.ParentRing, collectItems: true));
		Assert.True(final.Locked);
		PlayToWin();
		Assert.False(final.Locked);
		Assert.Equal(0, Game.PlayerUncollectedCoins);
		Assert.True(PlayerData.IsPlayerPurchased("ShieldBall"));
		Assert.False(PlayerData.IsThemePurchased("BlueSimple"));
		Assert.Equal(10, PlayerData.CoinsCount);
	}

	[Fact]
	public void TimeLimitRunsDownToTimeOutAndAContinueAddsTime()
	{
		using var game = OnMainScreen();
		StartMission(3);
		Do("wait 2");
		// Two seconds in, the timer reads about 23. The text shows its integer part, so 22.95
		// would show 22.
		Assert.InRange(Game.LevelTimer, 22.9f, 23.1f);
		Assert.Contains("LevelTimerText: " + (int)Game.LevelTimer, Do("dump"));
		Assert.True(Play(25f, () => !Playing, jump: false));
		Assert.Equal(0f, Game.LevelTimer);
		Assert.Contains("popup ContinueGamePopup", Do("wait 1", "dump"));

		Do("click ContinueGamePopup.OnPlayClicked", "wait 1");
		Assert.True(Playing);
		// One second after continuing, the timer is expected between 4 and 5 seconds, and the run
		// plays on.
		Assert.InRange(Game.LevelTimer, 4f, 5f);
	}

	[Fact]
	public void RemoteKeyOpensTheFinalHole()
	{
		using var game = OnMainScreen("DeveloperBuild");
		StartMission(4, godMode: true);
		var final = FinalHole();
		Assert.True(final.Locked);
		// The final hole opens only once ring index 3 has no RemoteKey left, which happens when
		// the player collects it.
		Assert.True(Play(40f, () => Game.PlayerRing.IndexFromStart == 3 && !Game.PlayerRing.GetRingObjects<RemoteKey>().Any(), collectItems: true));
		Assert.False(final.Locked);
		Assert.Contains("popup MissionCompletedPopup", PlayToWin());
	}

	[Fact]
	public void OutwardMissionEndsPastTheOuterRingWithItsThemeReward()
	{
		using var game = OnMainScreen("DeveloperBuild");
		StartMission(5, godMode: true);
		// Mission5 starts on ring index 5 on the Internal wall and moves outward. Reaching index 4
		// is the first point scored.
		Assert.Equal((5, RingRadiusType.Internal), (Game.PlayerRing.IndexFromStart, Player.RingRadiusType));
		Assert.True(Play(20f, () => Game.PlayerRing.IndexFromStart == 4));
		Assert.Equal(1, Game.PlayerScore);

		Assert.Contains("popup MissionCompletedPopup", PlayToWin());
		Assert.True(PlayerData.IsThemePurchased("RedSpecial"));
		// The reward is the RedSpecial theme alone, with no coins.
		Assert.Equal(0, PlayerData.CoinsCount);
		Assert.True(PlayerData.IsMissionCompleted("Mission5"));
	}
}
