/*
 * Describes one reward and draws it into UI elements. Each fill method checks the fields in the
 * same order (player, theme, custom sprite, then coins) and shows only the first one set, so a
 * prize with several fields shows just the earliest.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CommonPrize
{
    public AbstractPlayer PlayerPrize;
    public GameTheme ThemePrize;
    public Sprite CustomPrize;
    public int CoinsCount;

    public void FillRewardForPopup(Image rewardImage, RectTransform coinsBlock, Text coinsText)
    {
        // Both elements are hidden first, so one left visible by a previous prize does not stay on
        // screen when the chosen branch shows only the other.
        coinsBlock.gameObject.SetActive(false);
        rewardImage.gameObject.SetActive(false);

        if (PlayerPrize != null)
        {
            rewardImage.gameObject.SetActive(true);
            PlayerPrize.FillIcon(rewardImage);
        }
        else if (ThemePrize != null)
        {
            rewardImage.gameObject.SetActive(true);
            ThemePrize.FillIcon(rewardImage);
        }
        else if (CustomPrize != null)
        {
            rewardImage.gameObject.SetActive(true);
            rewardImage.sprite = CustomPrize;
        }
        else if (coinsBlock != null && coinsText != null)
        {
            coinsBlock.gameObject.SetActive(true);
            coinsText.text = CoinsCount.ToString();

            // Forces the layout to resize to the new number text in this frame rather than on the
            // next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(coinsBlock);

        }
    }


    public void FillRewardForIcon(Image rewardImage)
    {
        if (PlayerPrize != null)
        {
            PlayerPrize.FillIcon(rewardImage);
        }
        else if (ThemePrize != null)
        {
            ThemePrize.FillIcon(rewardImage);
        }
        else if (CustomPrize != null)
        {
            rewardImage.sprite = CustomPrize;
        }
        else
        {
            // With only coins, the icon is cleared, because this method has no coins element to
            // show.
            rewardImage.sprite = null;
        }
    }


    public void FillRewardForDailyReward(Image rewardImage, Image coinsImage, Text coinsText)
    {

        coinsImage.gameObject.SetActive(false);
        coinsText.gameObject.SetActive(false);
        rewardImage.gameObject.SetActive(false);

        if (PlayerPrize != null)
        {
            rewardImage.gameObject.SetActive(true);
            PlayerPrize.FillIcon(rewardImage);
        }
        else if (ThemePrize != null)
        {
            rewardImage.gameObject.SetActive(true);
            ThemePrize.FillIcon(rewardImage);
        }
        else if (CustomPrize != null)
        {
            rewardImage.gameObject.SetActive(true);
            rewardImage.sprite = CustomPrize;
        }
        else
        {
            coinsImage.gameObject.SetActive(true);
            coinsText.gameObject.SetActive(true);
            coinsText.text = CoinsCount.ToString();
        }
    }
}
