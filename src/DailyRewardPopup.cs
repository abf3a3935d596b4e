/*
 * Runs the daily reward spin: a horizontal strip of prizes scrolls left and stops with the current
 * day's prize under the centre circle. Show resets the extra-spin allowance, rebuilds the strip
 * and refreshes the coin label. OnPlayClicked shrinks the play button, undims the prizes and
 * spins. When the spin ends, the prize is activated and DailyRewardPrizePopup is shown. Its close
 * listener either rebuilds the strip for one extra spin, allowed once per Show, or switches to the
 * come-tomorrow view.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DailyRewardPopup : StandartPopup
{
    private const int SpinFullLines = 4; //Кол-во "полных" кругов при спине
    private const int LineWidth = 1280; //Ширина половинки линии призов
    private const int PrizeBlockWidth = 100; //Ширина одного блока призов
    private const int PrizeBlockSpacing = 60; //Промежуток между блоками призов
    private const float SpinTime = 5; //Время спина

    private const float CanvasGroupAlpha = 0.2f; //Прозрачность неактивных призов

    [SerializeField] private RectTransform CoinsBlock = null;
    [SerializeField] private Text CoinsText = null;
    [SerializeField] private GameObject PlayButtonBlock = null;
    [SerializeField] private RectTransform PlayButton = null;
    [SerializeField] private Button BackCloseButton = null;
    [SerializeField] private GameObject ComeTomorrowBlock = null;
    [SerializeField] private GameObject PrizeLineBlock = null;
    [SerializeField] private RectTransform PrizeLineMover = null;
    [SerializeField] private RectTransform PrizeLinePart1 = null;
    [SerializeField] private RectTransform PrizeLinePart2 = null;
    [SerializeField] private GameObject CenterCircle = null;

    /// <summary>
    /// Holds two blocks per prize, one in each half of the strip.
    /// </summary>
    private List<DailyRewardPrizeBlock> prizeBlocks;
    [SerializeField]
    private GameObject DailyRewardPrizeBlockPrefab = null;

    /// <summary>
    /// Stays true until an extra spin has been taken. It is passed to the prize popup, so the extra
    /// spin is offered only the first time.
    /// </summary>
    private bool oneMoreAvailable = true;

    public void Show()
    {
        oneMoreAvailable = true;
        Singleton<ViewManager>.Instance.ShowPopup(this);

        Init();
        UpdateCoins();
    }

    /// <summary>
    /// While the popup is enabled, the coin label follows every change to PlayerData's coin count.
    /// </summary>
    public void OnEnable()
    {
        PlayerData.OnCoinsCountChanged += UpdateCoins;
    }

    public void OnDisable()
    {
        if (PlayerData.OnCoinsCountChanged != null)
            PlayerData.OnCoinsCountChanged -= UpdateCoins;
    }

    private void UpdateCoins()
    {
        CoinsText.text = PlayerData.CoinsCount.ToString();
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
    }

    private void Init()
    {

        PreparePrizeLine();

        PrizeLineBlock.SetActive(true);
        CenterCircle.SetActive(false);
        PlayButtonBlock.SetActive(true);
        PlayButton.localScale = Vector3.one;
        ComeTomorrowBlock.SetActive(false);
        // The back/close button stays disabled through the spin and is enabled only in the
        // come-tomorrow view.
        BackCloseButton.enabled = false;
    }

    /// <summary>
    /// Both halves receive the same prizes in the same order, so the strip looks continuous when
    /// one half is moved behind the other.
    /// </summary>
    private void PreparePrizeLine()
    {
        TransformEx.Clear(PrizeLinePart1.transform);
        TransformEx.Clear(PrizeLinePart2.transform);

        prizeBlocks = new List<DailyRewardPrizeBlock>();

        foreach (var prize in Singleton<DailyRewardManager>.Instance.Prizes)
        {
            var blockObject = Instantiate(DailyRewardPrizeBlockPrefab);
            var block = blockObject.GetComponent<DailyRewardPrizeBlock>();

            block.Fill(prize);

            block.SetCanvasGroupAlpha(CanvasGroupAlpha);
            block.transform.SetParent(PrizeLinePart1.transform, false);

            prizeBlocks.Add(block);

            blockObject = Instantiate(DailyRewardPrizeBlockPrefab);
            block = blockObject.GetComponent<DailyRewardPrizeBlock>();

            block.Fill(prize);

            block.SetCanvasGroupAlpha(CanvasGroupAlpha);
            block.transform.SetParent(PrizeLinePart2.transform, false);

            prizeBlocks.Add(block);
        }

        // The mover returns to x = 0 so every spin starts where AnimateToPrize's tween starts.
        // With integer division, the halves sit at -640 + 50 + 30 = -560 and 640 + 50 + 30 = 720,
        // exactly LineWidth apart.
        PrizeLineMover.localPosition = new Vector3(0, PrizeLineMover.localPosition.y, PrizeLineMover.localPosition.z);
        PrizeLinePart1.localPosition = new Vector3(-LineWidth / 2 + PrizeBlockWidth / 2 + PrizeBlockSpacing / 2, PrizeLinePart1.localPosition.y, PrizeLinePart1.localPosition.z);
        PrizeLinePart2.localPosition = new Vector3(LineWidth / 2 + PrizeBlockWidth / 2 + PrizeBlockSpacing / 2, PrizeLinePart2.localPosition.y, PrizeLinePart2.localPosition.z);
    }

    private void StartSpin()
    {
        var currentDayPrize = Singleton<DailyRewardManager>.Instance.GetCurrentDayPrize();
        var currentDayIndex = Singleton<DailyRewardManager>.Instance.Prizes.IndexOf(currentDayPrize);

        AnimateToPrize(currentDayPrize, currentDayIndex);
    }

    private void AnimateToPrize(DailyRewardPrize prize, int prizeIndex)
    {
        // The target is four full strip lengths plus one block step (width plus spacing) per
        // index. For index 2: -(1280 * 4 + 3 * 160) = -5600.
        var targetPosition = -(LineWidth * SpinFullLines + (prizeIndex + 1) * (PrizeBlockWidth + PrizeBlockSpacing));

        // These are the right edges of each half in the popup's space, tracked by hand as the
        // mover slides; they start at 80 and 1360.
        var part1MaxX = PrizeLinePart1.localPosition.x + LineWidth / 2;
        var part2MaxX = PrizeLinePart2.localPosition.x + LineWidth / 2;

        LeanTween.value(gameObject, (float value) =>
        {
            // The delta is taken before the mover is moved, so it equals the shift made in this
            // frame.
            var delta = value - PrizeLineMover.transform.localPosition.x;
            PrizeLineMover.transform.localPosition = new Vector3(value, PrizeLineMover.localPosition.y, PrizeLineMover.localPosition.z);

            part1MaxX += delta;
            part2MaxX += delta;

            // When a half's right edge passes the left edge of the popup, that half jumps to just
            // after the other half. Its tracked edge moves with it, so the strip wraps without a
            // gap.
            if (CheckPartOutOfScreen(PrizeLinePart1, part1MaxX, PrizeLinePart2, part2MaxX))
                part1MaxX = part2MaxX + LineWidth;

            if (CheckPartOutOfScreen(PrizeLinePart2, part2MaxX, PrizeLinePart1, part1MaxX))
                part2MaxX = part1MaxX + LineWidth;

        }, 0, targetPosition, SpinTime)
            .setEaseOutQuart()
            .setOnComplete(() =>
            {
                // The prize is granted before its popup opens, and the day is marked as rewarded
                // right after the popup is shown.
                PlayerData.ActivatePrize(prize);
                LeanTween.scale(CenterCircle, new Vector3(1.1f, 1.1f, 1), 0.1f).setLoopPingPong(1);
                LeanTween.delayedCall(0.5f, () =>
                {
                    var popup = ViewManager.GetPopup<DailyRewardPrizePopup>();
                    popup.SetCloseListener(() =>
                        {
                            // An extra spin resets the view for another play; without it, the day
                            // ends on the come-tomorrow view.
                            if (popup.OneMoreTime)
                            {
                                Init();
                                oneMoreAvailable = false;
                            }
                            else
                            {
                                ShowComeTomorrow();
                            }
                        });
                    popup.Show(prize, oneMoreAvailable);
                    Singleton<DailyRewardManager>.Instance.IsRewardGivenForCurrentDay = true;
                });
            });
    }

    private bool CheckPartOutOfScreen(RectTransform part, float maxX, RectTransform oppositePart, float oppositeMaxX)
    {
        // maxX is the half's right edge. The half counts as off screen only once that edge is at
        // or left of -width / 2 of this popup.
        if (maxX > -this.GetComponent<RectTransform>().rect.width / 2)
            return false;

        // Positions are local to the mover, so placing the half one LineWidth after the other half
        // puts it directly behind that half.
        part.localPosition = new Vector3(
            oppositePart.localPosition.x + LineWidth,
            part.localPosition.y,
            part.localPosition.z
        );

        return true;
    }

    private void ShowComeTomorrow()
    {
        ComeTomorrowBlock.SetActive(true);
        PrizeLineBlock.SetActive(false);
        BackCloseButton.enabled = true;
    }

    public void OnPlayClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        LeanTween.scale(PlayButton, Vector3.zero, GameSettings.PlayDownscaleTime)
            .setOnComplete(() =>
            {
                PlayButtonBlock.SetActive(false);
                CenterCircle.SetActive(true);

                // The prizes were dimmed to 0.2 alpha in PreparePrizeLine and are shown fully once
                // the spin starts.
                foreach (var block in prizeBlocks)
                    block.SetCanvasGroupAlpha(1);

                StartSpin();
            });
    }

    public override void OnBackClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        Singleton<ViewManager>.Instance.HidePopup(this);
    }

    /// <summary>
    /// Resets only the strip and buttons; oneMoreAvailable is left unchanged.
    /// </summary>
    public void OnRespinClicked()
    {
        Init();
    }
}
