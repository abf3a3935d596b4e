/*
 * An in-level info panel that shows one of four readouts, chosen by SetMode: score, rings till
 * finish, uncollected coins or a level timer. Each Update method returns early unless its own mode
 * is active. In score mode, the panel switches between a normal and a record look, with horns on
 * hell levels and a crown otherwise. It also pulses a ring around the panel on every positive
 * score. Start must have run before the first pulse, since it sizes the ring to the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBlock : MonoBehaviour
{
    [SerializeField] private Image ScoreBack = null;
    [SerializeField] private GameObject ScoreRecordBlock = null;
    [SerializeField] private GameObject ScoreNoRecordBlock = null;
    [SerializeField] private GameObject RingsTillFinishBlock = null;
    [SerializeField] private GameObject UncollectedCoinsBlock = null;
    [SerializeField] private GameObject LevelTimerBlock = null;
    [SerializeField] private Text ScoreRecordText = null;
    [SerializeField] private Text ScoreNoRecordText = null;
    [SerializeField] private Text RingsTillFinishText = null;
    [SerializeField] private Text UncollectedCoinsText = null;
    [SerializeField] private Text LevelTimerText = null;
    [SerializeField] private RectTransform CoinsBlockTransform = null;
    [SerializeField] private Image TimerAnimationImage = null;
    [SerializeField] private GameObject CrownImage = null;
    [SerializeField] private GameObject HornsImage = null;
    [SerializeField] private RingSegment ScoreAnimationCircle = null;

    /// <summary>
    /// The active readout, which each Update method checks before writing.
    /// </summary>
    private LevelInfoPanel infoMode;
    /// <summary>
    /// The record state last applied by UpdateBlocksState.
    /// </summary>
    private bool recordState;
    /// <summary>
    /// Points at whichever score text belongs to the visible record or normal block.
    /// </summary>
    private Text actualScoreText;

    private Vector3 originalAnimationScale;
    private Vector3 finalAnimationScale;

    private void Start()
    {
        Vector3[] corners = new Vector3[4];
        ((RectTransform)transform).GetWorldCorners(corners);
        // Corners 0 and 2 are bottom-left and top-right, so this gives the panel height in world
        // units.
        float scoreBlockHeight = corners[2].y - corners[0].y;

        // Dividing by lossyScale.x turns the world height back into local units. For example, a
        // world height of 2 with a lossy scale of 0.01 gives 200, so the ring rests at scale 100
        // and grows to 100 times ScoreAnimationScale.
        float halfHeight = scoreBlockHeight / transform.lossyScale.x / 2;

        originalAnimationScale = new Vector3(halfHeight, halfHeight, 1);
        finalAnimationScale = new Vector3(halfHeight * GameSettings.ScoreAnimationScale, halfHeight * GameSettings.ScoreAnimationScale, 1);

        ScoreAnimationCircle.SetFullEllipse(GameSettings.ScoreAnimationRingWidth, ScoreBack.color, true);
        ScoreAnimationCircle.transform.localScale = originalAnimationScale;
    }

    public void SetMode(LevelInfoPanel infoMode)
    {
        // All readouts are hidden first so only the one for the new mode is shown; a mode not
        // listed below leaves none visible.
        ScoreRecordBlock.gameObject.SetActive(false);
        ScoreNoRecordBlock.gameObject.SetActive(false);
        UncollectedCoinsBlock.gameObject.SetActive(false);
        RingsTillFinishBlock.gameObject.SetActive(false);
        LevelTimerBlock.gameObject.SetActive(false);
        TimerAnimationImage.enabled = false;
        this.infoMode = infoMode;
        switch (infoMode)
        {
            case LevelInfoPanel.PlayerScores:
                ScoreNoRecordBlock.gameObject.SetActive(true);
                // Re-applies the stored recordState. If it is true, the record block replaces the
                // normal block just enabled above.
                UpdateBlocksState();
                break;
            case LevelInfoPanel.RingsTillFinish:
                RingsTillFinishBlock.gameObject.SetActive(true);
                break;
            case LevelInfoPanel.UncollectedCoins:
                UncollectedCoinsBlock.gameObject.SetActive(true);
                break;
            case LevelInfoPanel.LevelTimer:
                LevelTimerBlock.gameObject.SetActive(true);
                TimerAnimationImage.enabled = true;
                break;
        }
    }

    public void UpdateScore(int newValue, bool newRecord)
    {
        if (infoMode != LevelInfoPanel.PlayerScores)
            return;

        // A null actualScoreText means no block has been chosen yet, so the first call always sets
        // one up.
        if (newRecord != recordState || actualScoreText == null)
        {
            recordState = newRecord;
            UpdateBlocksState();
        }

        actualScoreText.text = newValue.ToString();

        // A score of zero updates the text without a pulse.
        if(newValue>0)
            AnimateCircle();
    }

    public void UpdateRingsTillFinish(int newValue)
    {
        if (infoMode != LevelInfoPanel.RingsTillFinish)
            return;

        RingsTillFinishText.text = newValue.ToString();
    }

    public void UpdateUncollectedCoins(int newValue)
    {
        if (infoMode != LevelInfoPanel.UncollectedCoins)
            return;

        UncollectedCoinsText.text = newValue.ToString();
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlockTransform);
    }

    public void UpdateLevelTimer(float newValue)
    {
        if (infoMode != LevelInfoPanel.LevelTimer)
            return;

        // Whole seconds go to the label and the fraction goes to the fill. For example, 7.25 shows
        // 7 with a quarter fill, while an exact 7.0 gives a fraction of 0, which is drawn as a
        // full fill.
        LevelTimerText.text = ((int) newValue).ToString();

        var amount = newValue - (int) newValue;

        if (amount <= 0)
        {
            amount = 1;
        }

        TimerAnimationImage.fillAmount = amount;
    }

    private void UpdateBlocksState()
    {
        if (recordState)
        {
            // The blocks and icons are switched only when the look actually changes, but
            // actualScoreText is reassigned every time.
            if (!ScoreRecordBlock.activeSelf)
            {
                ScoreRecordBlock.SetActive(true);
                ScoreNoRecordBlock.SetActive(false);

                CrownImage.SetActive(false);
                HornsImage.SetActive(false);

                // GameManager.LevelSettings must be set whenever a record is shown.
                if (GameManager.LevelSettings.IsHell)
                {
                    HornsImage.SetActive(true);
                }
                else
                {
                    CrownImage.SetActive(true);
                }
            }

            actualScoreText = ScoreRecordText;
        }
        else
        {
            if (!ScoreNoRecordBlock.activeSelf)
            {
                ScoreRecordBlock.SetActive(false);
                ScoreNoRecordBlock.SetActive(true);
            }

            actualScoreText = ScoreNoRecordText;
        }
    }

    /// <summary>
    /// Two 0.5 s tweens run on the same ring, one for scale and one fading alpha from 0.5 to 0;
    /// both hide the ring and restore its rest state when done. A new pulse first cancels one still
    /// running.
    /// </summary>
    private void AnimateCircle()
    {
        ScoreAnimationCircle.gameObject.SetActive(true);
        LeanTween.cancel(ScoreAnimationCircle.gameObject);

        LeanTween.scale(ScoreAnimationCircle.gameObject, finalAnimationScale, GameSettings.ScoreAnimationTime)
            .setEaseOutCubic()
            .setOnComplete(() =>
             {
                 ScoreAnimationCircle.transform.localScale = originalAnimationScale;
                 ScoreAnimationCircle.gameObject.SetActive(false);
             });

        LeanTween.value(ScoreAnimationCircle.gameObject, (float value) =>
            {
                ScoreAnimationCircle.SetSegmentWidthColor(GameSettings.ScoreAnimationRingWidth, new Color(1, 1, 1, value));
            }, 0.5f, 0, GameSettings.ScoreAnimationTime)
            .setEaseOutQuad()
            .setOnComplete(() =>
             {
                 ScoreAnimationCircle.SetSegmentWidthColor(GameSettings.ScoreAnimationRingWidth, ScoreBack.color);
                 ScoreAnimationCircle.gameObject.SetActive(false);
             });

    }
}
