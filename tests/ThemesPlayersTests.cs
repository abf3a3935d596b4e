/*
 * Drives the themes popup as a player would, buying and choosing themes and players, and checks
 * the coins, the saved defaults and the main screen's player icon tint. It also checks that saved
 * subscription ids fall back to the defaults on relaunch. A theory covers a purchase with too few
 * coins, which shakes the popup's ScreenShaker and leaves all saved data unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RunPlayer;

public class ThemesPlayersTests
{
	[Fact]
	public void ThemesPopupChoosesAndBuysAndMainScreenIconFollows()
	{
		using var game = OnMainScreen();
		PlayerData.CoinsCount = 850;
		game.Run("click MainScreen.OnThemesClicked", "wait 1");

		var output = game.Run("click ThemeItem#2.OnClick", "wait 1", "dump");
		Assert.Contains("popup ThemePurchasePopup", output);
		Assert.Contains("TitleText: Theme 2", output);
		Assert.Contains("PriceText: 300", output);
		// Buying spends the price shown, 850 - 300 = 550, and makes the bought theme the default.
		output = game.Run("click ThemePurchasePopup.OnPurchaseClicked", "wait 1", "dump");
		Assert.DoesNotContain("popup ThemePurchasePopup", output);
		Assert.DoesNotContain("PriceText: 300", output);
		Assert.Contains("CoinsText: 550", output);
		Assert.True(PlayerData.IsThemePurchased("BlueSimple"));
		Assert.Equal("BlueSimple", PlayerData.DefaultThemeId);

		// An owned item is chosen directly, with no purchase popup.
		game.Run("click ThemeItem#1.OnClick", "wait 1");
		Assert.Equal("YellowSimple", PlayerData.DefaultThemeId);
		Assert.Same(TestGame.Get<ThemesPlayersManager>().Themes[0], TestGame.Get<ThemesPlayersManager>().GetCurrentTheme(null));

		// Buying player 2 takes the coins from 550 to 50, a price of 500.
		game.Run("click ThemesPopup.OnPlayersTabClicked", "click PlayerItem#2.OnClick", "wait 1", "click PlayerPurchasePopup.OnPurchaseClicked", "wait 1");
		Assert.Equal(50, PlayerData.CoinsCount);
		Assert.Equal("GreenBall", PlayerData.DefaultPlayerId);
		var icon = (Image)SceneTools.Get(ViewManager.GetScreen<MainScreen>(), "PlayerIcon");
		// While the popup is open the icon is tinted. After going back with GreenBall chosen, it
		// is white.
		Assert.NotEqual(Color.white, icon.color);
		Assert.DoesNotContain("popup", game.Run("back", "wait 1", "dump"));
		Assert.Equal(Color.white, icon.color);

		game.Run("click MainScreen.OnThemesClicked", "wait 1", "click ThemesPopup.OnPlayersTabClicked", "click PlayerItem#1.OnClick", "back", "wait 1");
		Assert.Equal("PurpleBall", PlayerData.DefaultPlayerId);
		Assert.NotEqual(Color.white, icon.color);

		// A subscription player and theme without the subscription fall back to the defaults.
		PlayerData.DefaultPlayerId = "MadChicken";
		// Both ids are written straight into saved data, and the relaunch shows how they load
		// without a subscription.
		PlayerData.DefaultThemeId = "StarNightTexture";
		game.Relaunch();
		game.Run("wait 1");
		Assert.Equal("PurpleBall", PlayerData.DefaultPlayerId);
		Assert.Equal("YellowSimple", PlayerData.DefaultThemeId);
		Assert.NotEqual(Color.white, ((Image)SceneTools.Get(ViewManager.GetScreen<MainScreen>(), "PlayerIcon")).color);
		Assert.Equal("PurpleBall", TestGame.Get<ThemesPlayersManager>().GetCurrentPlayer(null).PlayerId);
	}

	[Theory]
	[InlineData("OnThemesTabClicked", "ThemeItem#3", "ThemePurchasePopup", 799)]
	[InlineData("OnPlayersTabClicked", "PlayerItem#2", "PlayerPurchasePopup", 499)]
	public void TooFewCoinsShakesAndBuysNothing(string tab, string item, string popup, int coins)
	{
		using var game = OnMainScreen();
		PlayerData.CoinsCount = coins;
		game.Run("click MainScreen.OnThemesClicked", "wait 1", "click ThemesPopup." + tab, "click " + item + ".OnClick", "wait 1");
		// The private Popups list is read to find the open purchase popup and its ScreenShaker.
		var popups = (List<BasePopup>)SceneTools.Get(ViewManager.Instance, "Popups");
		var shaker = (ScreenShaker)SceneTools.Get(popups.Find(p => p.GetType().Name == popup), "ScreenShaker");
		var start = shaker.transform.localPosition;

		// After 0.1 s the shaker is mid-shake. After a further second it is back at its start.
		game.Run("click " + popup + ".OnPurchaseClicked", "wait 0.1");
		Assert.NotEqual(start, shaker.transform.localPosition);
		Assert.Contains("popup " + popup, game.Run("wait 1", "dump"));
		Assert.Equal(start, shaker.transform.localPosition);
		Assert.Equal(coins, PlayerData.CoinsCount);
		Assert.False(PlayerData.IsThemePurchased("RedSpecial") || PlayerData.IsPlayerPurchased("GreenBall"));
		Assert.Equal("YellowSimple", PlayerData.DefaultThemeId);
		Assert.Equal("PurpleBall", PlayerData.DefaultPlayerId);
	}
}
