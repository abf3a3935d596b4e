using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RunPlayer;

public class StartTests
{
	[Fact]
	public void FirstLaunchShowsPrivacyPolicyThenStartsServices()
	{
		using var game = new TestGame();
		Assert.Contains("popup PrivacyPolicyPopup", game.Run("wait 1", "dump"));
		Assert.False(Appodeal.BannerVisible);
		Assert.Matches("dropped: .*NoAdsButton is inactive", game.Run("click MainScreen.OnNoAdsClicked"));
		Assert.Contains("dropped: MainArcadeButton is covered by PrivacyPolicyPopup", game.Run("click MainScreen.OnMainArcadeClicked", "wait 1"));
		Assert.Contains("dropped: no control calls ShopManager.set_IsSubscriptionDiamondActive", game.Run("click ShopManager.set_IsSubscriptionDiamondActive true"));

		var output = game.Run("click PrivacyPolicyPopup.OnCloseClicked", "wait 1", "dump");
		Assert.DoesNotContain("popup PrivacyPolicyPopup", output);
		Assert.True(Appodeal.BannerVisible);
		Assert.True(Social.localUser.authenticated);
		Assert.True(PlayerData.RegisteredForNotifications);
		var hits = TestGame.Get<AnalyticsManager>().gaTracker.Hits;
		Assert.Contains("event GameFirstLaunch / 0 / 0", hits);
		Assert.Contains(hits, h => h.StartsWith("event GameLaunch"));
		Assert.DoesNotContain("dropped", game.Run("click MainScreen.OnNoAdsClicked", "wait 1", "back", "wait 1"));
		Assert.Contains("popup SubscriptionDiamondPopup", game.Run("click MainScreen.OnSubscribeClicked", "wait 1", "dump"));

		game.Relaunch();
		output = game.Run("wait 1", "dump");
		Assert.Contains("screen MainScreen", output);
		Assert.DoesNotContain("popup", output);
		Assert.True(Appodeal.BannerVisible);
		hits = TestGame.Get<AnalyticsManager>().gaTracker.Hits;
		Assert.Contains(hits, h => h.StartsWith("event GameLaunch"));
		Assert.DoesNotContain("event GameFirstLaunch / 0 / 0", hits);
	}

	[Fact]
	public void MainScreenShowsPlayerStateAndSwitchesToHellAt66()
	{
		using var game = OnMainScreen();
		PlayerData.CoinsCount = 120;
		PlayerData.LastScore = 12;
		PlayerData.ArcadeRecordScore = 65;
		PlayerData.HellRecordScore = 7;
		PlayerData.TutorialCompleted = true;
		PlayerData.ActiveTaskNum = 0;
		PlayerData.SetTaskState("Task1", TaskState.Active);
		PlayerData.SetTaskData("Task1", 0);

		game.Relaunch();
		var output = game.Run("wait 1", "dump");
		Assert.Contains("CoinsText: 120", output);
		Assert.Contains("LastScoreText: 12", output);
		Assert.Contains("ArcadeRecordText: Best", output);
		Assert.Contains("ArcadeRecordScoreText: 65", output);
		Assert.Contains("SmallArcadeHellText: Hell", output);
		Assert.Contains("ProgressBarText: Score 10 points in one arcade run (0/10)", output);
		Assert.DoesNotContain("HellRecordScoreText", output);
		var main = ViewManager.GetScreen<MainScreen>();
		Assert.Equal((Color)SceneTools.Get(main, "BrushColor"), ((Image)SceneTools.Get(main, "PlayerIcon")).color);
		Assert.Contains("Complete the tasks to unlock missions.", game.Run("click MainScreen.OnSmallMissionsClicked", "wait 1", "dump"));

		game.Relaunch("HellUnlocked");
		output = game.Run("wait 1", "dump");
		Assert.Contains("HellRecordScoreText: 7", output);
		Assert.False(PlayerData.HellUnlocked);

		PlayerData.ArcadeRecordScore = 66;
		game.Relaunch();
		output = game.Run("wait 1", "dump");
		Assert.Contains("HellRecordScoreText: 7", output);
		Assert.Contains("ArcadeRecordText: Arcade", output);
		Assert.Contains("ArcadeRecordScoreText: 66", output);
		Assert.Contains("SmallArcadeHellText: Arcade", output);
		Assert.DoesNotContain("LastScoreText", output);
		Assert.True(PlayerData.HellUnlocked);
	}

	[Fact]
	public void SettingsRestoreSoundMusicAndHelp()
	{
		using var game = OnMainScreen();
		Assert.Contains("popup StaticTutorialPopup", game.Run("click MainScreen.OnHelpClicked", "wait 1", "dump"));
		Assert.DoesNotContain("popup", game.Run("click StaticTutorialPopup.OnCloseClicked", "wait 1", "dump"));
		Assert.False(PlayerData.TutorialCompleted);
		Assert.False(TestGame.Get<TasksManager>().HasActiveTask);

		var audio = TestGame.Get<AudioManager>();
		var music = (AudioSource)SceneTools.Get(audio, "musicSource");
		Start("OnMainArcadeClicked");
		Lose();
		Assert.True(music.isPlaying);
		var output = game.Run("click MainScreen.OnSettingsClicked", "wait 1", "click SettingsPopup.OnRestoreClicked", "wait 1", "dump");
		Assert.Contains("popup SettingsPopup", output);
		Assert.Contains("popup MessagePopup", output);
		Assert.Contains("TitleText: Error", output);
		Assert.Contains("SoundToggle is covered by MessagePopup", game.Run("click AudioManager.OnOffSound false"));

		var sounds = (AudioSource)SceneTools.Get(audio, "soundSource");
		game.Run("back", "wait 1", "click AudioManager.OnOffSound false", "click AudioManager.OnOffMusic false");
		Assert.False(music.isPlaying);
		var played = sounds.OneShotCount;
		game.Run("back", "wait 1");
		Assert.Equal(played, sounds.OneShotCount);

		game.Relaunch();
		audio = TestGame.Get<AudioManager>();
		music = (AudioSource)SceneTools.Get(audio, "musicSource");
		Assert.False(audio.GetOn("Sound"));
		Assert.False(audio.GetOn("Music"));
		game.Run("wait 1");
		Start("OnMainArcadeClicked");
		Assert.False(music.isPlaying);
		Lose();
		game.Run("click MainScreen.OnSettingsClicked", "wait 1", "click AudioManager.OnOffMusic true", "back", "wait 1");
		Assert.False(music.isPlaying);
		Start("OnMainArcadeClicked");
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void BackKeyClosesTopPopupThenQuits()
	{
		using var game = new TestGame();
		game.Run("wait 1", "back", "wait 1");
		Assert.False(Application.QuitRequested);
		Assert.Contains("popup PrivacyPolicyPopup", game.Run("dump"));

		game.Run("click PrivacyPolicyPopup.OnCloseClicked", "wait 1", "click MainScreen.OnSettingsClicked", "wait 1", "click SettingsPopup.OnRestoreClicked", "wait 1");
		ScreenLock.Instance.Activate();
		Assert.Contains("popup MessagePopup", game.Run("back", "wait 1", "dump"));
		ScreenLock.Instance.Deactivate();
		var output = game.Run("back", "wait 1", "dump");
		Assert.DoesNotContain("popup MessagePopup", output);
		Assert.Contains("popup SettingsPopup", output);
		Assert.False(Application.QuitRequested);
		Assert.DoesNotContain("popup", game.Run("back", "wait 1", "dump"));
		Assert.False(Application.QuitRequested);
		game.Run("back");
		Assert.True(Application.QuitRequested);
	}
}
