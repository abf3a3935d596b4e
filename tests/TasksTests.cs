using UnityEngine;
using Xunit;
using static RunPlayer;

public class TasksTests
{
	private static TestGame WithTask(int number)
	{
		var game = OnMainScreen();
		PlayerData.TutorialCompleted = true;
		PlayerData.ArcadeRecordScore = 50;
		PlayerData.HellRecordScore = 50;
		PlayerData.DailyRewardDay = System.DateTime.Now.DayOfYear;
		PlayerData.ActiveTaskNum = number - 1;
		Tasks[number - 1].Activate();
		return game;
	}

	private static AbstractTask[] Tasks => ((Transform)SceneTools.Get(TestGame.Get<TasksManager>(), "TasksContainer")).GetComponentsInChildren<AbstractTask>();

	/// <summary>A run that scores and collects the given counts, is lost and not continued; returns the main screen's dump.</summary>
	private static string PlayRun(bool hell, int score, int coins)
	{
		var main = ViewManager.GetScreen<MainScreen>();
		if (hell)
			main.LaunchHell();
		else
			main.LaunchArcade();
		WaitPlaying();
		for (var i = 0; i < coins; i++)
			Game.CollectCoin();
		return Lose(score);
	}

	[Fact]
	public void ScoreTaskCountsBestArcadeRunThenRewardsAndStartsNext()
	{
		using var game = WithTask(1);
		Assert.Contains("ProgressBarText: Score 10 points in one arcade run (6/10)", PlayRun(false, 6, 2));
		Assert.Contains("(6/10)", PlayRun(false, 5, 0));
		Assert.Contains("(6/10)", PlayRun(true, 12, 0));

		var output = PlayRun(false, 12, 0);
		Assert.Contains("popup TaskCompletedPopup", output);
		Assert.Equal(10, PlayerData.GetTaskData("Task1"));
		Assert.Equal(TaskState.Completed, PlayerData.GetTaskState("Task1"));
		Assert.Equal(102, PlayerData.CoinsCount);
		Assert.Contains("ProgressBarText: Collect 30 coins in arcade (0/30)", output);
		Assert.Equal(TaskState.Active, PlayerData.GetTaskState("Task2"));
	}

	[Fact]
	public void CoinsTaskSumsRunsAndMissionsUnlockerUnlocksMissions()
	{
		using var game = WithTask(2);
		Assert.Contains("(20/30)", PlayRun(false, 0, 20));
		Assert.Contains("(20/30)", PlayRun(true, 0, 20));
		Assert.Contains("popup TaskCompletedPopup", PlayRun(false, 0, 15));
		Assert.True(PlayerData.IsPlayerPurchased("GreenBall"));
		Assert.Equal(55, PlayerData.CoinsCount);
		Assert.Contains("Complete the tasks to unlock missions.", game.Run("back", "wait 1", "click MainScreen.OnSmallMissionsClicked", "wait 1", "dump"));

		Assert.Contains("popup TaskCompletedPopup", PlayRun(false, 15, 0));
		game.Run("back", "wait 1");
		Assert.True(PlayerData.MissionsUnlocked);
		Assert.True(PlayerData.IsThemePurchased("BlueSimple"));
		Assert.DoesNotContain("ProgressBarText", game.Run("dump"));
		Assert.Contains("popup MissionsPopup", game.Run("click MainScreen.OnSmallMissionsClicked", "wait 1", "dump"));
	}

	[Fact]
	public void RewardIsPlayerThenThemeThenCoins()
	{
		using var game = WithTask(1);
		var task = Tasks[0];
		var manager = TestGame.Get<ThemesPlayersManager>();
		task.RewardPlayer = manager.Players[1];
		task.RewardTheme = manager.Themes[1];
		var coins = PlayerData.CoinsCount;

		task.GiveReward();
		Assert.True(PlayerData.IsPlayerPurchased("GreenBall"));
		Assert.False(PlayerData.IsThemePurchased("BlueSimple"));
		Assert.Equal(coins, PlayerData.CoinsCount);
		task.GiveReward();
		Assert.True(PlayerData.IsThemePurchased("BlueSimple"));
		Assert.Equal(coins, PlayerData.CoinsCount);
		task.GiveReward();
		Assert.Equal(coins + 100, PlayerData.CoinsCount);
	}
}
