/*
 * Popup that ignores the back action, so it closes only through its close button.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PermissionsPopup : StandartPopup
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
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}
