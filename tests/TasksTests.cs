/*
 * Tests the task chain by seeding saved player data for one active task, relaunching on the same
 * PlayerPrefs so the game loads it, and then playing god-mode runs that end in a loss. Each run
 * returns the main screen's dump, and the test checks the progress bar text in that dump against
 * the saved task data and state. The first test covers a best-score task, which only counts arcade
 * runs. The second covers a coin task that sums runs, and the rewards that later tasks unlock.
 */
using Xunit;
using static RunPlayer;

public class TasksTests
{
	/// <summary>A developer build on the main screen with that task active at that progress, as saved data.</summary>
	private static TestGame WithTask(int number, int progress = 0)
	{
		var game = OnMainScreen("HellUnlocked", "DeveloperBuild");
		PlayerData.TutorialCompleted = true;
		PlayerData.ArcadeRecordScore = 50;
		PlayerData.HellRecordScore = 50;
		PlayerData.DailyRewardDay = System.DateTime.Now.DayOfYear;
		// The active index is one below the number in the task key, so task 2 is saved as index 1
		// under "Task2".
		PlayerData.ActiveTaskNum = number - 1;
		PlayerData.SetTaskState("Task" + number, TaskState.Active);
		PlayerData.SetTaskData("Task" + number, progress);
		// The values above are written after the first launch, so this relaunch is what makes the
		// game read them.
		game.Relaunch("HellUnlocked", "DeveloperBuild");
		Do("wait 1");
		return game;
	}

	/// <summary>
	/// A run from the main screen (god mode on) that scores and collects at least the given counts, then
	/// meets an enemy and is not continued; returns the coins collected and the main screen's dump.
	/// </summary>
	private static (int coins, string screen) PlayRun(bool hell, int score, int coins = 0)
	{
		Start(hell ? "OnMainHellClicked" : "OnSmallArcadeClicked", godMode: true);
		Assert.True(Play(60f, () => Game.PlayerCollectedCoinsFinal >= coins, collectItems: true));
		// The count is read here, before Lose takes the game back to the main screen.
		var collected = Game.PlayerCollectedCoinsFinal;
		return (collected, Lose(score));
	}

	[Fact]
	public void ScoreTaskCountsBestArcadeRunThenRewardsAndStartsNext()
	{
		using var game = WithTask(1);
		// Progress keeps the best arcade score rather than a sum. A run of 2 after a run of 3
		// stays at 3/10, and a hell run of 4 does not count.
		Assert.Contains("ProgressBarText: Score 10 points in one arcade run (3/10)", PlayRun(false, 3).screen);
		Assert.Contains("(3/10)", PlayRun(false, 2).screen);
		Assert.Contains("(3/10)", PlayRun(true, 4).screen);

		// Reaching exactly 10 completes Task1, stores 10, and makes Task2 active at 0/30.
		var output = PlayRun(false, 10).screen;
		Assert.Contains("popup TaskCompletedPopup", output);
		Assert.Equal(10, PlayerData.GetTaskData("Task1"));
		Assert.Equal(TaskState.Completed, PlayerData.GetTaskState("Task1"));
		Assert.Contains("ProgressBarText: Collect 30 coins in arcade (0/30)", output);
		Assert.Equal(TaskState.Active, PlayerData.GetTaskState("Task2"));
	}

	[Fact]
	public void CoinsTaskSumsRunsAndMissionsUnlockerUnlocksMissionsWithItsHighlight()
	{
		using var game = WithTask(2, 25);
		var run = PlayRun(false, 0, 2);
		// Coins add to the seeded 25. For example, a 3-coin run shows (28/30).
		Assert.Contains("(" + (25 + run.coins) + "/30)", run.screen);
		var progress = PlayerData.GetTaskData("Task2");
		// A hell run still collects coins, but the bar stays at the saved value, so only arcade
		// coins count.
		Assert.Contains("(" + progress + "/30)", PlayRun(true, 0, 2).screen);
		// The run only needs to collect what is left. From 28, it aims for 2 coins.
		Assert.Contains("popup TaskCompletedPopup", PlayRun(false, 0, 30 - progress).screen);
		Assert.True(PlayerData.IsPlayerPurchased("GreenBall"));
		// Completing the coin task gives GreenBall but leaves missions locked.
		Assert.Contains("Complete the tasks to unlock missions.", game.Run("back", "wait 1", "click MainScreen.OnSmallMissionsClicked", "wait 1", "dump"));
		Assert.DoesNotContain("MissionsHighlight", game.Run("back", "wait 1", "dump"));

		Assert.Contains("popup TaskCompletedPopup", PlayRun(false, 15).screen);
		var screen = game.Run("back", "wait 1", "dump");
		// The next task's reward unlocks missions, buys BlueSimple and shows the highlight. With
		// no active task, the progress bar is gone.
		Assert.True(PlayerData.MissionsUnlocked);
		Assert.Contains("MissionsHighlight shown", screen);
		Assert.True(PlayerData.IsThemePurchased("BlueSimple"));
		Assert.DoesNotContain("ProgressBarText", screen);
		screen = game.Run("click MainScreen.OnSmallMissionsClicked", "wait 1", "dump");
		Assert.Contains("popup MissionsPopup", screen);
		Assert.DoesNotContain("MissionsHighlight", screen);
	}
}
