/*
 * End-of-run behaviour is driven through the static RunPlayer helpers. Runs are ended with Die,
 * Lose or Decline, and the tests check the continue offer and its countdown, the record popups,
 * and the scores and play counts saved in PlayerData. The remaining tests cover the screens
 * reached from the main menu: locked missions, the task overlay and its reward, the four-step
 * dynamic tutorial and the adaptive arcade stage. Relaunch restarts the same game with other
 * flags, so saved data carries over into the next session.
 */
using System.Linq;
using Xunit;
using static RunPlayer;

public class RunEndTests
{
	[Fact]
	public void ArcadeRunEndsOnTheMainScreenWithLastAndBestScores()
	{
		using var game = OnMainScreen();
		Start("OnMainArcadeClicked");
		Assert.True(Play(10f, () => Game.PlayerScore == 2));
		Die();
		Assert.Contains("popup ContinueGamePopup", Do("wait 1", "dump"));
		// Declining the continue ends the run. A first score of 2 is also a record, so both scores
		// show 2 and the record popup opens.
		var screen = Decline();
		Assert.Contains("screen MainScreen", screen);
		Assert.Contains("LastScoreText: 2", screen);
		Assert.Contains("ArcadeRecordScoreText: 2", screen);
		Assert.Contains("popup RecordPopup", screen);
		Assert.Contains("RecordScoreText: 2", screen);

		Do("wait 1", "click RecordPopup.OnCloseClicked", "wait 1");
		Start("OnMainArcadeClicked");
		// A worse second run updates only the last score, opens no record popup, and counts both
		// plays.
		screen = Lose(1);
		Assert.Contains("LastScoreText: 1", screen);
		Assert.Contains("ArcadeRecordScoreText: 2", screen);
		Assert.DoesNotContain("popup RecordPopup", screen);
		Assert.Equal((2, 2), (PlayerData.ArcadePlaysCount, PlayerData.TotalPlaysCount));

		// After a relaunch with HellUnlocked, the small arcade button is expected to start the
		// ArcadeEasy level.
		game.Relaunch("HellUnlocked");
		Do("wait 1");
		Start("OnSmallArcadeClicked");
		Assert.Contains("run ArcadeEasy Playing", Do("dump"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ContinueRecallsThePlayerOnceUnlessUnlimited(bool unlimited)
	{
		using var game = OnMainScreen();
		// The config must be changed before the run starts.
		ServerConfig.Instance.Config.Game.ContinueGameUnlimited = unlimited;
		Start("OnMainArcadeClicked");
		Assert.True(Play(10f, () => Game.PlayerScore == 1));
		Die();
		var ring = Game.PlayerRing;
		// Continuing returns the player to the ring of death with the score kept and a spell of
		// god mode.
		Do("wait 1", "click ContinueGamePopup.OnPlayClicked", "wait 1.5");
		Assert.True(Playing);
		Assert.True(Player.IsGodMode);
		Assert.Equal((ring, 1), (Game.PlayerRing, Game.PlayerScore));

		// Jumps are off so that the player stays put until god mode wears off, and the next death
		// follows at once.
		Assert.True(Play(5f, () => !Player.IsGodMode, jump: false));
		Die();
		var screen = Do("wait 1", "dump");
		Assert.Equal(unlimited, screen.Contains("popup ContinueGamePopup"));
		if (unlimited)
			screen = Do("wait 6", "dump");
		Assert.Contains("screen MainScreen", screen);
		Assert.Equal(1, PlayerData.LastScore);
	}

	[Fact]
	public void BackKeyDeclinesTheContinueAndStopsItsCountdown()
	{
		using var game = OnMainScreen();
		Start("OnMainArcadeClicked");
		Die();
		// The back key declines the offer and leads straight to the main screen.
		Assert.Contains("screen MainScreen", Do("wait 1", "back", "wait 1", "dump"));
		Start("OnMainArcadeClicked");
		Die();
		// Past the end of the first offer's countdown, the new offer can still be taken.
		Do("wait 3", "click ContinueGamePopup.OnPlayClicked", "wait 1.5");
		Assert.True(Playing);
	}

	[Fact]
	public void HellRunKeepsItsOwnRecord()
	{
		using var game = OnMainScreen("HellUnlocked", "DeveloperBuild");
		// With HellUnlocked the main arcade button is expected to take no click.
		Assert.Contains("dropped", Do("click MainScreen.OnMainArcadeClicked"));
		Start("OnMainHellClicked", godMode: true);
		Assert.Contains("run Hell Playing", Do("dump"));
		Assert.True(Play(10f, () => Game.PlayerScore == 1));
		Assert.Contains("ScoreRecordText: 1", Do("wait 0.1", "dump"));
		var screen = Lose(3);
		Assert.Contains("HellRecordScoreText: 3", screen);
		Assert.Contains("RecordScoreText: 3", screen);
		Assert.True(((UnityEngine.GameObject)SceneTools.Get(ViewManager.GetPopup<RecordPopup>(), "HornsImage")).activeSelf);
		// The hell run writes only its own record and play count: the arcade record and the last
		// score stay 0. The record popup shows its horns image.
		Assert.Equal((3, 0, 0, 1), (PlayerData.HellRecordScore, PlayerData.ArcadeRecordScore, PlayerData.LastScore, PlayerData.HellPlaysCount));
	}

	[Fact]
	public void LockedMissionsThenALostMissionReturnsToTheGrid()
	{
		using var game = OnMainScreen();
		Assert.Contains("popup LockedPopup", Do("click MainScreen.OnSmallMissionsClicked", "wait 1", "dump"));
		Do("back", "wait 1");
		// The first click only shows the locked popup. Once MissionsUnlocked is set, the same
		// click opens the missions grid.
		PlayerData.MissionsUnlocked = true;

		var popup = Do("click MainScreen.OnSmallMissionsClicked", "wait 0.5", "click MissionItem#3.OnClick", "wait 0.5", "dump");
		Assert.Contains("popup MissionStartPopup", popup);
		// Mission3's start popup recommends the GreenBall player, with its localized description.
		Assert.Contains("RecommendedPlayerDescription: " + SmartLocalization.LanguageManager.Instance.GetTextValue("player_GreenBall_Desc"), popup);
		Do("click MissionStartPopup.OnPlayClicked", "wait 2");
		Assert.Contains("run Mission3 Playing", Do("dump"));
		var screen = Lose();
		Assert.Contains("screen MainScreen", screen);
		Assert.Contains("popup MissionsPopup", screen);
		// Losing a mission counts one try and returns to the missions grid without completing it.
		Assert.Equal(1, PlayerData.GetMissionTries("Mission3"));
		Assert.False(PlayerData.IsMissionCompleted("Mission3"));
	}

	[Fact]
	public void TaskOverlayAtTheStartAndItsRewardPopupOnReturn()
	{
		using var game = OnMainScreen("DeveloperBuild");
		Do("click MainScreen.OnMainArcadeClicked", "wait 4.5", "click StaticTutorialPopup.OnCloseClicked", "wait 2");
		// The task text is localized with its {0} filled in as 10. It is expected to be shown at
		// the start and gone 4 s later.
		var task = SmartLocalization.LanguageManager.Instance.GetTextValue("tasks_Task1_Desc").Replace("{0}", "10");
		Assert.Contains("ActiveTaskText: " + task, Do("dump"));
		Assert.DoesNotContain("ActiveTaskText", Do("wait 4", "dump"));

		Do("click GameScreen.GodModeClicked");
		// Losing at score 10 in god mode meets the task. Its reward popup comes after the record
		// popup closes, pays 100 coins and moves to the next task.
		Lose(10);
		var screen = Do("wait 1", "click RecordPopup.OnCloseClicked", "wait 1", "dump");
		Assert.Contains("popup TaskCompletedPopup", screen);
		Assert.Contains("RewardCoinsText: 100", screen);
		Assert.Equal(100, PlayerData.CoinsCount);
		Assert.Equal(1, PlayerData.ActiveTaskNum);
	}

	[Fact]
	public void DynamicTutorialWalksFourStepsThenStartsTasks()
	{
		using var game = OnMainScreen("DynamicTutorial");
		Do("click MainScreen.OnMainArcadeClicked", "wait 2");
		Assert.NotNull(Game.FakePlayer);
		for (var step = 1; step <= 4; step++)
		{
			if (step == 4)
				Assert.True(Play(10f, () => Game.PlayerRing.IndexFromStart == 1));
			var screen = Do("wait 2", "dump");
			Assert.Equal(GameState.Paused, Game.GameState);
			Assert.Contains("TutorialText: " + SmartLocalization.LanguageManager.Instance.GetTextValue("game_Tutorial_Text" + step), screen);
			Do("click TutorialManager.OnOverlayClicked");
			// The fake player survives the first step's click and is gone from the second on.
			Assert.Equal(step < 2, Game.FakePlayer != null);
		}
		Assert.True(PlayerData.TutorialCompleted);
		Assert.True(TasksManager.Instance.HasActiveTask);
		Assert.Contains("ActiveTaskText", Do("wait 0.5", "dump"));
	}

	[Fact]
	public void AdaptiveArcadeStageRisesOnAGoodScoreUpToTheLastLevel()
	{
		using var game = OnMainScreen("DeveloperBuild");
		PlayerData.ABArcadeTestState = ABArcadeTestState.Adaptive;
		var score = GameSettings.ABArcadeTestAdaptiveScore;
		// Each pair is a run's score and the stage expected after it. Stage 0 loads
		// ArcadeAdaptive1, and one below the threshold keeps it. Reaching the threshold raises it
		// to 1. Reaching it again on ArcadeAdaptive2 leaves it at 1.
		foreach (var (runScore, stage) in new[] { (score - 1, 0), (score, 1), (score, 1) })
		{
			Start("OnMainArcadeClicked", godMode: true);
			Assert.Equal("ArcadeAdaptive" + (PlayerData.ABArcadeTestAdaptiveStage + 1), GameManager.LevelSettings.name);
			Lose(runScore);
			Assert.Equal(stage, PlayerData.ABArcadeTestAdaptiveStage);
			Do("back", "wait 1");
		}
	}
}
