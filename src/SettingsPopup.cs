/*
 * Settings popup whose only action besides closing is asking the shop manager to restore
 * purchases.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : StandartPopup
{
	public void Show()
	{
		Singleton<ViewManager>.Instance.ShowPopup(this);
	}
	
	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}

	public void OnRestoreClicked()
	{
		Singleton<ShopManager>.Instance.RestorePurchases();
	}
}
