/*
 * Offers the diamond subscription, showing the daily coin amount and its price, and runs the
 * in-app purchase when tapped. The banner ad is stopped while the popup is open and shown again on
 * close. On success, closing the popup marks the subscription active, refreshes the main screen's
 * purchase buttons and shows a success message whose close opens the subscription reward popup.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionDiamondPopup : StandartPopup
{
	[SerializeField] private Text DescriptionText;
	
	[SerializeField] private GameObject IAPButton;
	[SerializeField] private Text IAPPriceText;

	public void Show()
	{
		DescriptionText.text = string.Format(
			LanguageManager.Instance.GetTextValue("popup_SubscriptionDiamond_Desc"),
			Singleton<ServerConfig>.Instance.Config.Game.SubscriptionDailyCoins
		);

		// The default price is shown first and replaced by the store's localized price once the
		// shop data has loaded.
		IAPPriceText.text = string.Format(
			LanguageManager.Instance.GetTextValue("popup_SubscriptionDiamond_FreeTip"),
			Singleton<InAppManager>.Instance.GetItemInfo(InAppManager.InAppItem.SubscriptionDiamond).DefaultPriceString
		);
		
		Singleton<ViewManager>.Instance.ShowPopup(this);

		Singleton<ShopManager>.Instance.SubscribeForLoadData(() =>
		{
			IAPPriceText.text = string.Format(
				LanguageManager.Instance.GetTextValue("popup_SubscriptionDiamond_FreeTip"),
				Singleton<InAppManager>.Instance.GetItemInfo(InAppManager.InAppItem.SubscriptionDiamond).LocalizedPriceString
			);
		});

		Singleton<AdsController>.Instance.StopBannerAd();
	}
	
	public void OnIAPPurchaseClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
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

		Singleton<ScreenLock>.Instance.ShowWaitPanel();
		Singleton<ShopManager>.Instance.BuyItem(InAppManager.InAppItem.SubscriptionDiamond, (success, canceled) =>
		{
			Singleton<ScreenLock>.Instance.HideWaitPanel();
			
			if (success)
			{
				Singleton<AudioManager>.Instance.PlaySound(SoundType.Buy);
				
				System.Action oldCloseListener = closeHandler;
				// These steps run only after the popup has closed, following any listener the
				// caller had set.
				SetCloseListener(() =>
				{
					if (oldCloseListener != null)
					{
						oldCloseListener();
					}			
					
					Singleton<ShopManager>.Instance.IsSubscriptionDiamondActive = true;
					ViewManager.GetScreen<MainScreen>().UpdateIAPButtons();

					var messagePopup = ViewManager.GetPopup<MessagePopup>();
					// Chaining the reward popup to the message's close credits the daily coins
					// right after the success message.
					messagePopup.SetCloseListener(() =>
					{
						ViewManager.GetPopup<SubscriptionRewardPopup>().Show();
					});
					messagePopup.Show(LanguageManager.Instance.GetTextValue("util_Success_Title"),
						LanguageManager.Instance.GetTextValue("shop_PurchaseSuccess_Text"));
					
					Singleton<AdsController>.Instance.ShowBannerAd();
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

		Singleton<AdsController>.Instance.ShowBannerAd();
	}
}
