/*
 * Drives a developer-build first arcade launch through the tutorial, then checks the score after
 * two holes and, in god mode, that the collected coins reach the saved count and its text.
 */
using Xunit;
using static RunPlayer;

public class RunTests
{
	[Fact]
	public void FirstArcadeRunShowsTheTutorialThenScoresThroughHolesAndCountsCoins()
	{
		using var game = OnMainScreen("DeveloperBuild");
		Assert.Contains("popup StaticTutorialPopup", Do("click MainScreen.OnMainArcadeClicked", "wait 1", "dump"));
		// The close click right after the popup opens is dropped; after 3.5 more seconds the same
		// click is accepted.
		Assert.Contains("dropped", Do("click StaticTutorialPopup.OnCloseClicked"));
		Do("wait 3.5", "click StaticTutorialPopup.OnCloseClicked", "wait 2");
		Assert.Contains("run ArcadeEasy Playing", Do("dump"));

		Assert.True(Play(10f, () => Game.PlayerScore == 2));
		Assert.Equal(2, Game.PlayerRing.IndexFromStart);
		Assert.Contains("ScoreRecordText: 2", Do("dump"));

		Do("click GameScreen.GodModeClicked");
		Assert.True(Play(60f, () => Game.PlayerCollectedCoinsFinal >= 2, collectItems: true));
		Assert.Equal(Game.PlayerCollectedCoinsFinal, PlayerData.CoinsCount);
		Assert.Contains("CoinsText: " + PlayerData.CoinsCount, Do("dump"));
	}
}
