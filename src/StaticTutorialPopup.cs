/*
 * Shows the tutorial. When opened from arcade, the close control stays hidden for four seconds,
 * and showing it marks the tutorial done, starts the first task and stops the banner ad, which
 * closing shows again.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaticTutorialPopup : FullscreenPopup
{
	private const float CloseButtonDelay = 4.0f;

	[SerializeField] private GameObject CloseImage;
	[SerializeField] private Button CloseButton;

	public void Show(bool fromArcade = false)
	{
		Singleton<ViewManager>.Instance.ShowPopup(this);

		CloseButton.enabled = true;
		CloseImage.SetActive(true);

		if (fromArcade)
		{
			CloseButton.enabled = false;
			CloseImage.SetActive(false);
			LeanTween.delayedCall(CloseButtonDelay, () =>
			{
				ActivateClose();
			});
		}
		else
		{
			// Outside arcade the close control is ready at once, and the method returns before the
			// completion steps below.
			ActivateClose();
			return;
		}

		//Tutorial has already shown
		PlayerData.TutorialCompleted = true;
		Singleton<TasksManager>.Instance.InitFirstTask();

		Singleton<AdsController>.Instance.StopBannerAd();
	}

	private void ActivateClose()
	{
		CloseButton.enabled = true;
		CloseImage.SetActive(true);
	}

	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);

		Singleton<AdsController>.Instance.ShowBannerAd();
	}
}
