/*
 * Shows a popup with a themes grid and a players grid, one visible at a time. Show registers the
 * popup with ViewManager and fills the grids. The first opening that finds any theme or player
 * builds one item per entry of ThemesPlayersManager; later openings only refresh those items. Show
 * then switches to the themes tab and writes the coin count. While the popup is enabled it listens
 * to PlayerData.OnCoinsCountChanged, so the coin label follows the balance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two lists, themes and players; the items are made once and refreshed on later openings.
/// </summary>
public class ThemesPopup : StandartPopup
{
	[SerializeField] private RectTransform CoinsBlock;
	[SerializeField] private Text CoinsText;

	[SerializeField] private GameObject ThemeItemPrefab;
	[SerializeField] private GameObject PlayerItemPrefab;
	[SerializeField] private Transform ThemesGrid;
	[SerializeField] private Transform PlayersGrid;

	private readonly List<ThemeItem> themeItems = new List<ThemeItem>();
	private readonly List<PlayerItem> playerItems = new List<PlayerItem>();

	public void Show()
	{
		Singleton<ViewManager>.Instance.ShowPopup(this);

		SetPopupContent();
		// Every opening starts on the themes tab, whichever tab was shown last.
		ShowThemes();
		UpdateCoins();
	}

	public void RefreshList()
	{
		foreach (var item in themeItems)
			item.RefreshState();
		foreach (var item in playerItems)
			item.RefreshState();
	}

	private void SetPopupContent()
	{
		// Items already exist once either list has entries, so later openings keep the same
		// objects and only call RefreshState on them. The manager's Themes and Players lists are
		// read only during this first build.
		if (themeItems.Count > 0 || playerItems.Count > 0)
		{
			RefreshList();
			return;
		}

		foreach (var theme in Singleton<ThemesPlayersManager>.Instance.Themes)
		{
			var item = Instantiate(ThemeItemPrefab);
			// Passing false places the item by its prefab's local position, rotation and scale
			// under the grid, rather than keeping its world placement.
			item.transform.SetParent(ThemesGrid, false);
			item.GetComponent<ThemeItem>().Init(theme);
			themeItems.Add(item.GetComponent<ThemeItem>());
		}

		foreach (var player in Singleton<ThemesPlayersManager>.Instance.Players)
		{
			var item = Instantiate(PlayerItemPrefab);
			item.transform.SetParent(PlayersGrid, false);
			item.GetComponent<PlayerItem>().Init(player);
			playerItems.Add(item.GetComponent<PlayerItem>());
		}
	}

	private void ShowThemes()
	{
		ThemesGrid.gameObject.SetActive(true);
		PlayersGrid.gameObject.SetActive(false);
		Singleton<AnalyticsManager>.Instance.RegisterThemesOpened();
	}

	private void ShowPlayers()
	{
		ThemesGrid.gameObject.SetActive(false);
		PlayersGrid.gameObject.SetActive(true);
		Singleton<AnalyticsManager>.Instance.RegisterPlayersOpened();
	}

	public void OnEnable()
	{
		PlayerData.OnCoinsCountChanged += UpdateCoins;
	}

	public void OnDisable()
	{
		if (PlayerData.OnCoinsCountChanged != null)
			PlayerData.OnCoinsCountChanged -= UpdateCoins;
	}

	private void UpdateCoins()
	{
		CoinsText.text = PlayerData.CoinsCount.ToString();
		// Makes the layout of the coins block recompute at once, so its size fits the new number
		// of digits in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
	}

	public void OnThemesTabClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		ShowThemes();
	}

	public void OnPlayersTabClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		ShowPlayers();
	}

	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}
