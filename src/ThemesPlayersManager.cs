using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All themes and players, and the ones a level is played with. A subscription item counts only
/// while the subscription is active; otherwise the first of the list is used.
/// </summary>
public class ThemesPlayersManager : Singleton<ThemesPlayersManager>
{
	public List<GameTheme> Themes;
	public List<AbstractPlayer> Players;

	public AbstractPlayer GetCurrentPlayer(LevelSettings level)
	{
		if (level != null && level.PlayerMode == LevelPlayerMode.Special)
			return level.SpecialPlayer;

		var player = Players.FirstOrDefault(p => p.PlayerId == PlayerData.DefaultPlayerId);
		if (player == null || (player.PurchaseForSubscription && !Singleton<ShopManager>.Instance.IsSubscriptionDiamondActive))
			return Players[0];
		return player;
	}

	public GameTheme GetCurrentTheme(LevelSettings level)
	{
		if (level != null && level.ThemeMode == LevelThemeMode.Special)
			return level.SpecialTheme;

		var theme = Themes.FirstOrDefault(t => t.ThemeId == PlayerData.DefaultThemeId);
		if (theme == null || (theme.PurchaseForSubscription && !Singleton<ShopManager>.Instance.IsSubscriptionDiamondActive))
			return Themes[0];
		return theme;
	}
}
