using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class ThemeItem : MonoBehaviour
{
	[SerializeField] private Image BackImage;
	[SerializeField] private GameObject ButtonBlock;
	[SerializeField] private GameObject DefaultBlock;
	[SerializeField] private PriceBlock PriceBlock;
	[SerializeField] private GameObject LockBlock;

	private GameTheme theme;
	private bool purchased;
	
	public void Init(GameTheme theme)
	{
		this.theme = theme;
		theme.FillIcon(BackImage);
		
		RefreshState();
	}
	
	public void RefreshState()
	{
		ButtonBlock.SetActive(false);
		DefaultBlock.SetActive(false);
		PriceBlock.gameObject.SetActive(false);
		LockBlock.SetActive(false);
		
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
			if (theme.ThemeId == PlayerData.DefaultThemeId)
			{
				DefaultBlock.SetActive(true);
			}
		}
		else
		{
			ButtonBlock.SetActive(true);
			
			if (!theme.DisabledForPurchase)
			{
				PriceBlock.gameObject.SetActive(true);
				PriceBlock.SetPrice(theme.GetPrice());
				LockBlock.gameObject.SetActive(false);
			}
			else
			{
				PriceBlock.gameObject.SetActive(false);
				LockBlock.gameObject.SetActive(true);
			}
		}
	}
	
	public void OnClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		
		if (purchased)
		{
			if (PlayerData.DefaultThemeId == theme.ThemeId)
			{
				var popup = ViewManager.GetPopup<ThemePurchasePopup>();
				popup.Show(theme);
			}
			else
			{
				PlayerData.DefaultThemeId = theme.ThemeId;
				ViewManager.GetPopup<ThemesPopup>().RefreshList();
			}
		}
		else
		{
			var popup = ViewManager.GetPopup<ThemePurchasePopup>();
			popup.SetCloseListener(() =>
			{
				ViewManager.GetPopup<ThemesPopup>().RefreshList();
			});
			popup.Show(theme);
		}
	}
}
