/*
 * Shows the prize just won from the daily spin and, when allowed, offers one more spin in exchange
 * for a video ad. OneMoreTime starts false on each Show and becomes true only through
 * OnOneMoreClicked. DailyRewardPopup reads it in its close listener once this popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPrizePopup : BaseRewardPopup
{
    [SerializeField] private GameObject OneMoreTimeButton = null;
    [SerializeField] private GameObject OneMoreTimeText = null;
    [SerializeField] private Image ButtonOutlineImage = null;

    public bool OneMoreTime { get; set; }

    private LTDescr timerAnimation;

    public void Show(DailyRewardPrize prize, bool oneMoreAvailable = false)
    {
        OneMoreTime = false;

        Show();
        prize.FillRewardForPopup(RewardImage, CoinsBlock, RewardCoinsText);

        if (oneMoreAvailable)
        {
            OneMoreTimeButton.SetActive(true);
            OneMoreTimeText.SetActive(true);

            // The offer starts counting down once the popup has appeared and runs for the configured seconds.
            LeanTween.delayedCall(GameSettings.PopupAppearTime, StartTimer);
        }
        else
        {
            OneMoreTimeButton.SetActive(false);
            OneMoreTimeText.SetActive(false);
        }
    }

    private void StartTimer()
    {
        // The outline drains from full to empty over SecondSpinTime. When it runs out, only the
        // button is hidden and the popup stays open.
        ButtonOutlineImage.fillAmount = 1;

        timerAnimation = LeanTween.value(gameObject, (float value) =>
            {
                ButtonOutlineImage.fillAmount = value;
            }, 1, 0, Singleton<ServerConfig>.Instance.Config.Game.SecondSpinTime)
            .setOnComplete(HideTimer);
    }

    private void HideTimer()
    {
        OneMoreTimeButton.SetActive(false);
    }

    private void ClearTimerAnimation()
    {
        if (timerAnimation != null)
            LeanTween.cancel(timerAnimation.uniqueId);

        timerAnimation = null;
    }

    public void OnOneMoreClicked()
    {
        ClearTimerAnimation();
        Singleton<AdsController>.Instance.ShowVideoAd((loaded, showed) =>
           {
               // The extra spin is granted if the ad was shown or failed to load; a loaded ad that
               // was not shown gives false.
               OneMoreTime = !loaded || showed;

               OnBackClicked();
           });
    }

    public override void OnCloseClicked()
    {
        OneMoreTime = false;
        ClearTimerAnimation();
        OnBackClicked();
    }
}
