/*
 * Shows a completed task's rewards along with its long description and reward icon.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class TaskCompletedPopup : BaseRewardPopup
{
	[SerializeField] private Text ProgressBarText;
	[SerializeField] private Image ProgressBarRewardIcon;
	[SerializeField] private GameObject HellImage;

	public void Show(AbstractTask completedTask)
	{
		Show();
		// The hell image, coin block and reward image are hidden first; FillReward then receives
		// the task's player, theme and coin rewards.
		HellImage.SetActive(false);
		CoinsBlock.gameObject.SetActive(false);
		RewardImage.gameObject.SetActive(false);

		FillReward(completedTask.RewardPlayer, completedTask.RewardTheme, null, completedTask.RewardCoins);
		FillTaskProgressBar(completedTask);
	}

	private void FillTaskProgressBar(AbstractTask completedTask)
	{
		ProgressBarText.text = completedTask.GetDescriptionLong();
		completedTask.FillRewardIcon(ProgressBarRewardIcon);
	}
}
