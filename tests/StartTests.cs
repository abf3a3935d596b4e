using Xunit;

public class StartTests
{
	[Fact]
	public void FirstLaunchShowsPrivacyPolicyThenMainScreen()
	{
		using var game = new TestGame();
		Assert.Contains("popup PrivacyPolicyPopup", game.Run("wait 1", "dump"));
		var output = game.Run("click PrivacyPolicyPopup.OnCloseClicked", "wait 1", "dump");
		Assert.DoesNotContain("popup PrivacyPolicyPopup", output);
		Assert.True(AppodealAds.Unity.Api.Appodeal.BannerVisible);
	}
}
