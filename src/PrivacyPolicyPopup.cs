/*
 * Popup that ignores back presses; closing it records that it was shown, and its link opens the
 * configured privacy policy URL after a 0.1 second delay.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyPopup : StandartPopup
{
	public void Show()
	{
		Singleton<ViewManager>.Instance.ShowPopup(this);
	}
	
	public override void OnBackClicked()
	{
	}
	
	public override void OnCloseClicked()
	{
		PlayerData.PrivacyPolicyPopupShown = true;
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
	
	public void OnPrivacyPolicyClick()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		LeanTween.delayedCall(0.1f, () =>
		{
			Application.OpenURL(BuildConfigurator.Instance.Common.PrivacyPolicyUrl);
		});
	}
}
