using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class PlayerItem : MonoBehaviour
{
	[SerializeField] private Image IconImage;
	[SerializeField] private Image CrownImage;
	[SerializeField] private Image ShieldImage;
	[SerializeField] private GameObject ButtonBlock;
	[SerializeField] private GameObject DefaultBlock;
	[SerializeField] private GameObject IAPBlock;
	[SerializeField] private PriceBlock PriceBlock;
	[SerializeField] private GameObject LockBlock;
	[SerializeField] private Text IAPPriceBlock;
	[SerializeField] private Animator MorferAnimator;

	private AbstractPlayer player;
	private bool purchased;

	public void Init(AbstractPlayer player)
	{
		this.player = player;
		player.FillIcon(IconImage);
		CrownImage.gameObject.SetActive(player.IsSpecial);
		ShieldImage.gameObject.SetActive(player.IsPlayerWithShield);
		
		RefreshState();

		MorferAnimator.enabled = player.IsMorfer;
	}
	
	public void RefreshState()
	{
		ButtonBlock.SetActive(false);
		DefaultBlock.SetActive(false);
		IAPBlock.SetActive(false);
		PriceBlock.gameObject.SetActive(false);
		LockBlock.SetActive(false);
		IAPPriceBlock.gameObject.SetActive(false);
		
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
			if (player.PlayerId == PlayerData.DefaultPlayerId)
			{
				DefaultBlock.SetActive(true);
			}
		}
		else
		{
			if (player.PurchaseForMoney)
			{
				IAPBlock.SetActive(true);
				IAPPriceBlock.gameObject.SetActive(true);
				IAPPriceBlock.text = Singleton<InAppManager>.Instance.GetItemInfo(player.PurchaseType).DefaultPriceString;
				
				Singleton<ShopManager>.Instance.SubscribeForLoadData(() =>
				{
					IAPPriceBlock.text = Singleton<InAppManager>.Instance.GetItemInfo(player.PurchaseType).LocalizedPriceString;
				});
			}
			else
			{
				ButtonBlock.SetActive(true);
				
				if (!player.DisabledForPurchase)
				{
					PriceBlock.gameObject.SetActive(true);
					PriceBlock.SetPrice(player.Price);
					LockBlock.gameObject.SetActive(false);
				}
				else
				{
					PriceBlock.gameObject.SetActive(false);
					LockBlock.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public void OnClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		
		if (purchased)
		{
			if (PlayerData.DefaultPlayerId == player.PlayerId)
			{
				var popup = ViewManager.GetPopup<PlayerPurchasePopup>();
				popup.Show(player);
			}
			else
			{
				PlayerData.DefaultPlayerId = player.PlayerId;
				ViewManager.GetPopup<ThemesPopup>().RefreshList();
			}
		}
		else
		{
			var popup = ViewManager.GetPopup<PlayerPurchasePopup>();
			popup.SetCloseListener(() =>
			{
				ViewManager.GetPopup<ThemesPopup>().RefreshList();
			});
			popup.Show(player);
		}
	}
}
