/*
 * Shows a theme's image, title and coin balance, with an unlock, a coin price or a locked button
 * depending on whether the theme is owned and purchasable. Buying with coins deducts the price,
 * records the theme as owned and default, reports it to analytics and closes the popup. The coin
 * text follows balance changes while the popup is enabled.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class ThemePurchasePopup : StandartPopup
{
	[SerializeField] private Text TitleText;
	[SerializeField] private Image BackImage;
	
	[SerializeField] private RectTransform CoinsBlock;
	[SerializeField] private Text CoinsText;

	[SerializeField] private GameObject PriceButton;
	[SerializeField] private PriceBlock PriceBlock;
	[SerializeField] private GameObject LockButton;

	[SerializeField] private GameObject UnlockButton;
	[SerializeField] private ScreenShaker ScreenShaker;

	private GameTheme theme;
	private bool purchased;
	
	public void Show(GameTheme theme)
	{
		this.theme = theme;

		theme.FillIcon(BackImage);
		TitleText.text = string.Format(LanguageManager.Instance.GetTextValue("themesPlayers_Theme_Title"), theme.GetNumber());
		
		Singleton<ViewManager>.Instance.ShowPopup(this);

		// Each of the three buttons is hidden first, so exactly one ends up visible after the
		// branches below.
		PriceButton.gameObject.SetActive(false);
		LockButton.gameObject.SetActive(false);
		UnlockButton.gameObject.SetActive(false);

		// Subscription themes count as owned exactly while the diamond subscription is active.
		if (theme.PurchaseForSubscription)
		{
			purchased = Singleton<ShopManager>.Instance.IsSubscriptionDiamondActive;
		}
		else
		{
			purchased = PlayerData.IsThemePurchased(theme.ThemeId);
		}
		
		if (purchased)
		{
			UnlockButton.gameObject.SetActive(true);
		}
		else
		{
			if (!theme.DisabledForPurchase)
			{
				PriceButton.gameObject.SetActive(true);
				PriceBlock.SetPrice(theme.GetPrice());
			}
			else
			{
				LockButton.gameObject.SetActive(true);
			}
		}

		UpdateCoins();
	}

	public void OnEnable()
	{
		PlayerData.OnCoinsCountChanged += UpdateCoins;
	}

	public void OnDisable()
	{
		if (PlayerData.OnCoinsCountChanged != null)
		{
			PlayerData.OnCoinsCountChanged -= UpdateCoins;
		}
	}

	private void UpdateCoins()
	{
		CoinsText.text = PlayerData.CoinsCount.ToString();
		LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
	}
	
	public void OnPurchaseClicked()
	{
		// If the theme is disabled or the coins are short, the click only shakes the screen and
		// changes nothing.
		if (!theme.DisabledForPurchase && PlayerData.CoinsCount >= theme.GetPrice())
		{
			Singleton<AudioManager>.Instance.PlaySound(SoundType.Buy);
			PlayerData.CoinsCount -= theme.GetPrice();
			PlayerData.SetThemePurchased(theme.ThemeId);
			PlayerData.DefaultThemeId = theme.ThemeId;
			Singleton<AnalyticsManager>.Instance.RegisterThemePurchase(theme.ThemeId);
			
			Singleton<ViewManager>.Instance.HidePopup(this);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
			ScreenShaker.Shake();
		}
	}

	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}
