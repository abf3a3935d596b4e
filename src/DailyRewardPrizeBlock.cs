/*
 * One prize cell on the daily reward strip. Fill hands its image and text parts to the prize to
 * populate, and SetCanvasGroupAlpha dims or undims the whole cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPrizeBlock : MonoBehaviour
{
    [SerializeField] private Image SpecialPrizeImage = null;

    [SerializeField] private Image CoinsImage = null;
    [SerializeField] private Text CoinsText = null;

    [SerializeField] private CanvasGroup CanvasGroup = null;

    public void Fill(DailyRewardPrize prize)
    {
        prize.FillRewardForDailyReward(SpecialPrizeImage, CoinsImage, CoinsText);
    }

    public void SetCanvasGroupAlpha(float alpha)
    {
        CanvasGroup.alpha = alpha;
    }
}
