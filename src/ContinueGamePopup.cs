/*
 * Offers the player a continue, gated by a countdown and a video ad. Show clears SecondChance.
 * Once the popup has appeared, StartTimer drains the button outline from full to empty over the
 * configured second-chance time, and running out counts as declining. timerAnimation first holds
 * the delayed start and later the drain tween, so ClearTimerAnimation stops whichever one is
 * pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ContinueGamePopup : StandartPopup
{
    [SerializeField] private Image ButtonOutlineImage = null;

    public bool SecondChance { get; set; }

    private LTDescr timerAnimation;

    public void Show()
    {
        SecondChance = false;

        Singleton<ViewManager>.Instance.ShowPopup(this);

        ButtonOutlineImage.fillAmount = 1;

        timerAnimation = LeanTween.delayedCall(GameSettings.PopupAppearTime, StartTimer);
    }

    public void StartTimer()
    {
        Background.gameObject.GetComponent<Button>().enabled = true;

        timerAnimation = LeanTween.value(gameObject, (float value) =>
            {
                ButtonOutlineImage.fillAmount = value;
            }, 1, 0, Singleton<ServerConfig>.Instance.Config.Game.SecondChanceTime)
            .setOnComplete(OnCloseClicked);
    }

    private void ClearTimerAnimation()
    {
        if (timerAnimation != null)
            LeanTween.cancel(timerAnimation.uniqueId);

        timerAnimation = null;
    }

    public void OnPlayClicked()
    {
        ClearTimerAnimation();
        Singleton<AdsController>.Instance.ShowVideoAd((loaded, showed) =>
        {
            // The continue is granted when the ad was shown or could not load. For example, loaded
            // false gives true, while loaded and not shown gives false.
            SecondChance = !loaded || showed;

            OnBackClicked();

        });
    }

    public override void OnCloseClicked()
    {
        SecondChance = false;
        ClearTimerAnimation();
        OnBackClicked();
    }

    public override void OnBackClicked()
    {
        ClearTimerAnimation();
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        Singleton<ViewManager>.Instance.HidePopup(this);
    }
}
