/*
 * A fresh TestGame opens on the privacy policy popup, which blocks main screen clicks and holds
 * back the banner, sign-in, notification registration and first-launch analytics until it is
 * closed. Other tests set PlayerData, relaunch and read the main screen dump, use settings and
 * help, and press back through popups until a quit is requested.
 */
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
		// A method that no control is wired to can't be clicked, even though it exists.
		Assert.Contains("dropped: no control calls ShopManager.set_IsSubscriptionDiamondActive", game.Run("click ShopManager.set_IsSubscriptionDiamondActive true"));

		var output = game.Run("click PrivacyPolicyPopup.OnCloseClicked", "wait 1", "dump");
		Assert.DoesNotContain("popup PrivacyPolicyPopup", output);
		Assert.True(Appodeal.BannerVisible);
		Assert.True(Social.localUser.authenticated);
		Assert.True(PlayerData.RegisteredForNotifications);
		var hits = TestGame.Get<AnalyticsManager>().gaTracker.Hits;
		Assert.Contains("event GameFirstLaunch / 0 / 0", hits);
		Assert.Contains(hits, h => h.StartsWith("event GameLaunch"));
		// Past the policy, the no-ads click goes through and back closes what it opened.
		Assert.DoesNotContain("dropped", game.Run("click MainScreen.OnNoAdsClicked", "wait 1", "back", "wait 1"));
		Assert.Contains("popup SubscriptionDiamondPopup", game.Run("click MainScreen.OnSubscribeClicked", "wait 1", "dump"));

		// A relaunch opens straight on the main screen with no popup and logs only the ordinary
		// launch event.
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

		// The relaunch makes the main screen read the values set above.
		game.Relaunch();
		var output = game.Run("wait 1", "dump");
		Assert.Contains("CoinsText: 120", output);
		Assert.Contains("LastScoreText: 12", output);
		// An arcade record of 65 is one short of 66: the record still reads Best, the small button
		// offers Hell, and no Hell record is shown.
		Assert.Contains("ArcadeRecordText: Best", output);
		Assert.Contains("ArcadeRecordScoreText: 65", output);
		Assert.Contains("SmallArcadeHellText: Hell", output);
		Assert.Contains("ProgressBarText: Score 10 points in one arcade run (0/10)", output);
		Assert.DoesNotContain("HellRecordScoreText", output);
		var main = ViewManager.GetScreen<MainScreen>();
		// The player icon takes the brush color.
		Assert.Equal((Color)SceneTools.Get(main, "BrushColor"), ((Image)SceneTools.Get(main, "PlayerIcon")).color);
		Assert.Contains("Complete the tasks to unlock missions.", game.Run("click MainScreen.OnSmallMissionsClicked", "wait 1", "dump"));

		// The HellUnlocked build flag shows the Hell record without setting
		// PlayerData.HellUnlocked; only the record of 66 below does.
		game.Relaunch("HellUnlocked");
		output = game.Run("wait 1", "dump");
		Assert.Contains("HellRecordScoreText: 7", output);
		Assert.False(PlayerData.HellUnlocked);

		PlayerData.ArcadeRecordScore = 66;
		game.Relaunch();
		output = game.Run("wait 1", "dump");
		Assert.Contains("HellRecordScoreText: 7", output);
		// At 66 the main record and the small button switch to Arcade, and the last score is
		// hidden.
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
		// Only viewing the help doesn't complete the tutorial or start a task.
		Assert.False(PlayerData.TutorialCompleted);
		Assert.False(TestGame.Get<TasksManager>().HasActiveTask);

		Start("OnMainArcadeClicked");
		Assert.Contains("music playing", Lose());
		var output = game.Run("click MainScreen.OnSettingsClicked", "wait 1", "click SettingsPopup.OnRestoreClicked", "wait 1", "dump");
		Assert.Contains("popup SettingsPopup", output);
		Assert.Contains("popup MessagePopup", output);
		Assert.Contains("TitleText: Error", output);
		// The message popup covering settings blocks the sound toggle.
		Assert.Contains("SoundToggle is covered by MessagePopup", game.Run("click AudioManager.OnOffSound false"));

		var sounds = (AudioSource)SceneTools.Get(TestGame.Get<AudioManager>(), "soundSource");
		Assert.Contains("music silent", game.Run("back", "wait 1", "click AudioManager.OnOffSound false", "click AudioManager.OnOffMusic false", "dump"));
		// With sound off, the back press below must play no one-shot sound.
		var played = sounds.OneShotCount;
		game.Run("back", "wait 1");
		Assert.Equal(played, sounds.OneShotCount);

		game.Relaunch();
		var audio = TestGame.Get<AudioManager>();
		// The off settings survive the relaunch.
		Assert.False(audio.GetOn("Sound"));
		Assert.False(audio.GetOn("Music"));
		game.Run("wait 1");
		Start("OnMainArcadeClicked");
		Assert.Contains("music silent", Lose());
		// Music turned back on stays silent on the main screen and plays again once a run starts.
		Assert.Contains("music silent", game.Run("click MainScreen.OnSettingsClicked", "wait 1", "click AudioManager.OnOffMusic true", "back", "wait 1", "dump"));
		Start("OnMainArcadeClicked");
		Assert.Contains("music playing", Do("dump"));
	}

	[Fact]
	public void BackKeyClosesTopPopupThenQuits()
	{
		using var game = new TestGame();
		// On a first launch, back neither quits nor closes the privacy popup.
		game.Run("wait 1", "back", "wait 1");
		Assert.False(Application.QuitRequested);
		Assert.Contains("popup PrivacyPolicyPopup", game.Run("dump"));

		game.Run("click PrivacyPolicyPopup.OnCloseClicked", "wait 1", "click MainScreen.OnSettingsClicked", "wait 1", "click SettingsPopup.OnRestoreClicked", "wait 1");
		ScreenLock.Instance.Activate();
		// While the screen lock is active, back is ignored and the message popup stays.
		Assert.Contains("popup MessagePopup", game.Run("back", "wait 1", "dump"));
		ScreenLock.Instance.Deactivate();
		var output = game.Run("back", "wait 1", "dump");
		Assert.DoesNotContain("popup MessagePopup", output);
		Assert.Contains("popup SettingsPopup", output);
		Assert.False(Application.QuitRequested);
		Assert.DoesNotContain("popup", game.Run("back", "wait 1", "dump"));
		Assert.False(Application.QuitRequested);
		// With no popup left, back requests the quit.
		game.Run("back");
		Assert.True(Application.QuitRequested);
	}
}
