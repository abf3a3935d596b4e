/*
 * Shows one player's icon, title, description and coin balance, and offers one action chosen by
 * the player's state: a coin price, an in-app payment, a locked button or an unlock button. Coin
 * purchases deduct the price, mark the player bought and make it the default. In-app purchases go
 * through the shop manager after an internet check. While the popup is enabled it listens for coin
 * changes so the balance text stays current.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPurchasePopup : StandartPopup
{
	[SerializeField] private Text TitleText;
	[SerializeField] private Text DescriptionText;
	[SerializeField] private Image IconImage;
	
	[SerializeField] private RectTransform CoinsBlock;
	[SerializeField] private Text CoinsText;

	[SerializeField] private GameObject PriceButton;
	[SerializeField] private PriceBlock PriceBlock;
	[SerializeField] private GameObject LockButton;

	[SerializeField] private GameObject IAPButton;
	[SerializeField] private Text IAPPriceText;

	[SerializeField] private GameObject UnlockButton;
	[SerializeField] private ScreenShaker ScreenShaker;
	[SerializeField] private Animator MorferAnimator;

	private AbstractPlayer player;
	/// <summary>
	/// True when opened from a mission's recommendation; it is passed to analytics with each
	/// purchase.
	/// </summary>
	private bool fromRecommend;
	private bool purchased;
	
	public void Show(AbstractPlayer player, bool fromRecommend = false)
	{
		this.player = player;
		this.fromRecommend = fromRecommend;

		player.FillIcon(IconImage);
		TitleText.text = string.Format(LanguageManager.Instance.GetTextValue("themesPlayers_Player_Title"), player.GetNumber());
		DescriptionText.text = player.GetDescription();

		Singleton<ViewManager>.Instance.ShowPopup(this);

		// All four buttons are hidden first, so exactly one of them ends up visible after the
		// branches below.
		PriceButton.gameObject.SetActive(false);
		LockButton.gameObject.SetActive(false);
		UnlockButton.gameObject.SetActive(false);
		IAPButton.gameObject.SetActive(false);

		// Subscription players count as owned while the diamond subscription is active, not from
		// the stored purchase list.
		if (player.PurchaseForSubscription)
		{
			purchased = Singleton<ShopManager>.Instance.IsSubscriptionDiamondActive;
		}
		else
		{
			purchased = PlayerData.IsPlayerPurchased(player.PlayerId);
		}

		if (purchased)
		{
			UnlockButton.gameObject.SetActive(true);
		}
		else
		{
			// The order matters: a player not disabled for purchase always gets the coin button,
			// so the in-app button appears only when DisabledForPurchase is set and
			// PurchaseForMoney is true.
			if (!player.DisabledForPurchase)
			{
				PriceButton.gameObject.SetActive(true);
				PriceBlock.SetPrice(player.Price);
			}
			else if (player.PurchaseForMoney)
			{
				IAPButton.gameObject.SetActive(true);
				// The default price is shown at once and replaced by the store's localized price
				// once the shop data has loaded.
				IAPPriceText.text = Singleton<InAppManager>.Instance.GetItemInfo(player.PurchaseType).DefaultPriceString;
				
				Singleton<ShopManager>.Instance.SubscribeForLoadData(() =>
				{
					IAPPriceText.text = Singleton<InAppManager>.Instance.GetItemInfo(player.PurchaseType).LocalizedPriceString;
				});
			}
			else
			{
				LockButton.gameObject.SetActive(true);
			}
		}

		UpdateCoins();

		MorferAnimator.enabled = player.IsMorfer;
	}

	public void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable ties the balance updates to the popup
		// being active.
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
		// The layout is rebuilt at once so the coin block resizes to the new text length.
		LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
	}
	
	public void OnPurchaseClicked()
	{
		// The conditions are checked again on click; with 40 coins against a price of 50 the
		// screen only shakes and nothing is spent.
		if (!player.DisabledForPurchase && PlayerData.CoinsCount >= player.Price)
		{
			Singleton<AudioManager>.Instance.PlaySound(SoundType.Buy);
			PlayerData.CoinsCount -= player.Price;
			PlayerData.SetPlayerPurchased(player.PlayerId);
			PlayerData.DefaultPlayerId = player.PlayerId;
			
			Singleton<AnalyticsManager>.Instance.RegisterPlayerPurchase(player.PlayerId, fromRecommend);
			
			Singleton<ViewManager>.Instance.HidePopup(this);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
			ScreenShaker.Shake();
		}
	}

	public void OnIAPPurchaseClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		// The purchase flow runs 0.1 seconds after the click sound instead of inside the click
		// handler.
		LeanTween.delayedCall(0.1f, IAPPurchaseClickLogic);
	}

	private void IAPPurchaseClickLogic()
	{
		if (!ApplicationManager.IsInternetAvailable)
		{
			Singleton<ViewManager>.Instance.ShowMessagePopup(
				LanguageManager.Instance.GetTextValue("util_Error_Title"), 
				LanguageManager.Instance.GetTextValue("util_NoInternet"));
			
			return;
		}

		// The wait panel stays up until the shop manager calls back and is hidden on every
		// outcome.
		Singleton<ScreenLock>.Instance.ShowWaitPanel();
		Singleton<ShopManager>.Instance.BuyItem(player.PurchaseType, (success, canceled) =>
		{
			Singleton<ScreenLock>.Instance.HideWaitPanel();

			if (success)
			{
				Singleton<AudioManager>.Instance.PlaySound(SoundType.Buy);
				PlayerData.DefaultPlayerId = player.PlayerId;
				
				Singleton<AnalyticsManager>.Instance.RegisterPlayerPurchase(player.PlayerId, fromRecommend);
				
				// The caller's close listener is captured and chained, so a handler such as the
				// player list refresh still runs before the success message.
				System.Action oldCloseListener = closeHandler;
				SetCloseListener(() =>
				{
					if (oldCloseListener != null)
					{
						oldCloseListener();
					}			
					Singleton<ViewManager>.Instance.ShowMessagePopup(
						LanguageManager.Instance.GetTextValue("util_Success_Title"), 
						LanguageManager.Instance.GetTextValue("shop_PurchaseSuccess_Text"));
				});
				Singleton<ViewManager>.Instance.HidePopup(this);
			}
			else if (!canceled)
			{
				Singleton<ViewManager>.Instance.ShowMessagePopup(
					LanguageManager.Instance.GetTextValue("util_Error_Title"),
					LanguageManager.Instance.GetTextValue("util_Error_Text"));
			}
		});
	}

	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}
