/*
 * Shared base for popups that present a single reward. Subclasses call Show to play the record
 * sound, open the popup through ViewManager and enable the background's Button after 0.8 s. They
 * then call FillReward to display either an icon or a coin amount. Closing plays a click and hides
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseRewardPopup : StandartPopup
{
    [SerializeField] protected RectTransform CoinsBlock = null;
    [SerializeField] protected Image RewardImage = null;
    [SerializeField] protected Text RewardCoinsText = null;

    protected void Show()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.RecordPopup);

        Singleton<ViewManager>.Instance.ShowPopup(this);

        LeanTween.delayedCall(0.8f, () =>
        {
            Background.gameObject.GetComponent<Button>().enabled = true;
        });
    }

    /// <summary>
    /// Checks run in priority order: a player wins over a theme, and a theme over a custom sprite.
    /// The coin count is shown only when all three are null.
    /// </summary>
    protected void FillReward(AbstractPlayer rewardPlayer, GameTheme rewardTheme, Sprite rewardCustomSprite, int coins)
    {
        // Both parts start hidden so that exactly one of them is visible after the branch below.
        CoinsBlock.gameObject.SetActive(false);
        RewardImage.gameObject.SetActive(false);

        if (rewardPlayer != null)
        {
            RewardImage.gameObject.SetActive(true);
            rewardPlayer.FillIcon(RewardImage);
        }
        else if (rewardTheme != null)
        {
            RewardImage.gameObject.SetActive(true);
            rewardTheme.FillIcon(RewardImage);
        }
        else if (rewardCustomSprite != null)
        {
            RewardImage.gameObject.SetActive(true);
            RewardImage.sprite = rewardCustomSprite;
        }
        else
        {
            CoinsBlock.gameObject.SetActive(true);
            RewardCoinsText.text = coins.ToString();
            // The block is rebuilt now so it sizes to the new coin text within this frame.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
        }
    }

    public override void OnBackClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        Singleton<ViewManager>.Instance.HidePopup(this);
    }
}
