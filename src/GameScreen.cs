/*
 * Runs the in-game HUD screen and the intro transition that leads into play. Show switches to this
 * screen, has GameManager prepare the level and then calls PlayStartAnimation, which fades out a
 * fake main-menu block while its circle grows to ring size. The real HUD appears only when
 * GameManager.StartGame calls back. ShowScreen and HideScreen attach and detach the GameManager
 * event handlers that refresh the score block, coin counter and task overlay. PlayStartAnimation
 * and Update share actualFakeBlock and the animation timer, and Update drives the circle only
 * while that timer is zero or more.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameScreen : BaseScreen
{
    [SerializeField] GameObject GameUIBlock;
    [SerializeField] ScoreBlock ScoreBlock;
    [SerializeField] RectTransform CoinsBlock;
    [SerializeField] Text GodModeText;
    [SerializeField] Text CoinsText;

    [SerializeField] GameObject MainScreenUI;
    [SerializeField] GameScreenFakeMainBlock FakeArcadeBlock;
    [SerializeField] GameScreenFakeMainBlock FakeMissionBlock;

    [SerializeField] CanvasGroup ActiveTaskBlock;
    [SerializeField] Text ActiveTaskText;

    [SerializeField] GameObject PauseOverlay;


    /// <summary>
    /// Set only during the intro; it is cleared in the StartGame callback so Update stops touching
    /// the circle.
    /// </summary>
    GameScreenFakeMainBlock actualFakeBlock;
    /// <summary>
    /// Seconds since the circle animation began; -1 means no animation is running.
    /// </summary>
    float currentFakeMainCircleScaleAnimationTime = -1f;

    /// <summary>
    /// Rect.zero marks the bounds as not yet computed; the camera's world-space rectangle is built
    /// on the first read of ScreenRect and kept afterwards.
    /// </summary>
    private Rect screenRect = Rect.zero;
    public Rect ScreenRect
    {
        get
        {
            if (screenRect == Rect.zero)
            {
                var bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
                var topRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

                screenRect = new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
            }
            return screenRect;
        }
    }

    public void Show(LevelSettings mission)
    {
        Singleton<ViewManager>.Instance.SwitchScreen(this);

        // The second argument is true while the tutorial is not yet completed.
        Singleton<GameManager>.Instance.PrepareGame(mission, !PlayerData.TutorialCompleted);

        PlayStartAnimation();
    }

    public override void ShowScreen()
    {
        base.ShowScreen();

        // Every handler added here is removed in HideScreen, so the two lists must stay in step or
        // handlers pile up across screen switches.
        Singleton<GameManager>.Instance.PlayerScoreChanged += UpdateScoreEvent;
        Singleton<GameManager>.Instance.PlayerCoinsChanged += UpdateCoinsEvent;
        Singleton<GameManager>.Instance.PlayerRingsTillFinishChanged += UpdateRingsTillFinishEvent;
        Singleton<GameManager>.Instance.PlayerUncollectedCoinsChanged += UpdateUncollectedCoinsEvent;
        Singleton<GameManager>.Instance.LevelTimerChanged += UpdateLevelTimerEvent;
        Singleton<GameManager>.Instance.TutorialCompleted += ActivateTasks;

        Singleton<TasksManager>.Instance.SubscribeGameManagerEvents();
    }

    public override void HideScreen()
    {
        base.HideScreen();

        Singleton<GameManager>.Instance.PlayerScoreChanged -= UpdateScoreEvent;
        Singleton<GameManager>.Instance.PlayerCoinsChanged -= UpdateCoinsEvent;
        Singleton<GameManager>.Instance.PlayerRingsTillFinishChanged -= UpdateRingsTillFinishEvent;
        Singleton<GameManager>.Instance.PlayerUncollectedCoinsChanged -= UpdateUncollectedCoinsEvent;
        Singleton<GameManager>.Instance.LevelTimerChanged -= UpdateLevelTimerEvent;
        Singleton<GameManager>.Instance.TutorialCompleted -= ActivateTasks;

        Singleton<TasksManager>.Instance.UnsubscribeGameManagerEvents();
    }

    void Update()
    {
        if (currentFakeMainCircleScaleAnimationTime >= 0)
        {
            currentFakeMainCircleScaleAnimationTime += Time.deltaTime;
            // Elapsed time is normalized over 1.3 seconds, so 0.65 s feeds 0.5 into the curve;
            // once the curve reaches 1 the timer returns to -1 and the animation stops.
            float value = GameSettings.StartAnimationRingsFunction((currentFakeMainCircleScaleAnimationTime) / 1.3f);

            if (actualFakeBlock != null)
                actualFakeBlock.Circle.UpdateScaleColorAnimation(value);

            if (value >= 1)
            {
                currentFakeMainCircleScaleAnimationTime = -1f;
            }
        }
    }

    void PlayStartAnimation()
    {
        // Input stays locked until the StartGame callback below deactivates the lock.
        Singleton<ScreenLock>.Instance.Activate();
        Singleton<AudioManager>.Instance.StartMusic();

        GameUIBlock.SetActive(false);
        GodModeText.gameObject.SetActive(false);

        if (GameManager.LevelSettings.IsMission)
            actualFakeBlock = FakeMissionBlock;
        else
            actualFakeBlock = FakeArcadeBlock;

        MainScreenUI.SetActive(true);
        actualFakeBlock.gameObject.SetActive(true);
        actualFakeBlock.Init(GameManager.LevelSettings);

        Color originalColor = actualFakeBlock.Circle.ActualColor;
        var startColor = Singleton<GameManager>.Instance.GetStartBackColor();

        // The fake block fades from alpha 1 to 0 over the logo time. Meanwhile the circle jumps to
        // FinalScale in the start color, and the camera background takes the same color.
        LeanTween.value(gameObject, value =>
        {
            actualFakeBlock.CanvasGroup.alpha = value;
        }, 1f, 0f, GameSettings.StartAnimationLogoAnimationTime);

        actualFakeBlock.Circle.SetScaleColor(actualFakeBlock.Circle.FinalScale, startColor, true);
        Camera.main.backgroundColor = startColor;

        // Setting the timer to 0 starts the circle animation in Update.
        currentFakeMainCircleScaleAnimationTime = 0f;

        LeanTween.delayedCall(GameSettings.StartAnimationLogoAnimationTime, () =>
        {
            Singleton<GameManager>.Instance.StartGame(true, () =>
            {
                // This must run before UpdateCoinsEvent(0), which returns early while CoinsBlock
                // is inactive; missions keep it hidden.
                CoinsBlock.gameObject.SetActive(!GameManager.LevelSettings.IsMission);

                ScoreBlock.SetMode(GameManager.LevelSettings.InfoPanel);

                UpdateScoreEvent(false);
                UpdateCoinsEvent(0);
                UpdateRingsTillFinishEvent();
                UpdateUncollectedCoinsEvent();
                UpdateLevelTimerEvent();

                GameUIBlock.SetActive(true);
                MainScreenUI.SetActive(false);
                actualFakeBlock.gameObject.SetActive(false);

                
                Singleton<ViewManager>.Instance.CloseAllPopups();

                // Restoring scale, color and alpha puts the fake block back in its initial state
                // for the next intro.
                actualFakeBlock.Circle.SetScaleColor(1f, originalColor, false);
                actualFakeBlock.CanvasGroup.alpha = 1f;
                actualFakeBlock = null;


                Singleton<ScreenLock>.Instance.Deactivate();

                // The active task is reset before the overlay reads it.
                Singleton<TasksManager>.Instance.ResetActiveTask();
                ShowActiveTaskDescOverlay();
            });
        });
    }

    void UpdateScoreEvent(bool isNewRecord)
    {
        ScoreBlock.UpdateScore(Singleton<GameManager>.Instance.PlayerScore, isNewRecord);
    }

    void UpdateRingsTillFinishEvent()
    {
        ScoreBlock.UpdateRingsTillFinish(Singleton<GameManager>.Instance.PlayerRingsTillFinish);
    }

    void UpdateUncollectedCoinsEvent()
    {
        ScoreBlock.UpdateUncollectedCoins(Singleton<GameManager>.Instance.PlayerUncollectedCoins);
    }

    void UpdateLevelTimerEvent()
    {
        ScoreBlock.UpdateLevelTimer(Singleton<GameManager>.Instance.LevelTimer);
    }

    void UpdateCoinsEvent(int addedCoins)
    {
        // The argument is not used; the text always shows the full PlayerCollectedCoinsFinal, and
        // the forced rebuild resizes the block in the same frame.
        if (!CoinsBlock.gameObject.activeSelf)
            return;

        CoinsText.text = Singleton<GameManager>.Instance.PlayerCollectedCoinsFinal.ToString();

        LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
    }

    public void ShowContinueGamePopup(Action<bool> callback)
    {
        var popup = ViewManager.GetPopup<ContinueGamePopup>();

        // When the popup closes, the callback receives the popup's SecondChance value; a null
        // callback is allowed.
        popup.SetCloseListener(() =>
        {
            if (callback != null)
                callback.Invoke(popup.SecondChance);
        });
        popup.Show();
    }

    public void ActivateTasks()
    {
        Singleton<TasksManager>.Instance.InitFirstTask();
        ShowActiveTaskDescOverlay();
    }
    public void ShowActiveTaskDescOverlay()
    {
        // Shows nothing when there is no active task or the task's working-mode check fails.
        if (!Singleton<TasksManager>.Instance.HasActiveTask || !Singleton<TasksManager>.Instance.ActiveTaskCorrectWorkingMode())
            return;

        ActiveTaskText.text = Singleton<TasksManager>.Instance.ActiveTaskDescriptionShort;

        ActiveTaskBlock.alpha = 1f;
        ActiveTaskBlock.gameObject.SetActive(true);

        // The overlay stays for ActiveTaskOverlayTime, then fades over 0.5 s. Alpha is reset to 1
        // after deactivation so the next show starts opaque.
        LeanTween.delayedCall(GameSettings.ActiveTaskOverlayTime, () =>
        {
            LeanTween.alphaCanvas(ActiveTaskBlock, 0f, 0.5f).setOnComplete(() =>
            {
                ActiveTaskBlock.gameObject.SetActive(false);
                ActiveTaskBlock.alpha = 1f;
            });
        });
    }

    public void OnApplicationPause(bool pause)
    {
        // Unity sends this message; only pausing during the Playing state shows the overlay and
        // pauses the game, and ResumeFromPause reverses both.
        if (pause && Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameState == GameState.Playing)
        {
            PauseOverlay.SetActive(true);
            Singleton<GameManager>.Instance.PauseGameState();
        }
    }

    public void ResumeFromPause()
    {
        PauseOverlay.SetActive(false);
        Singleton<GameManager>.Instance.ResumeGameState();
    }

    /// <summary>
    /// Back presses are ignored during play; the base handler is not called.
    /// </summary>
    public override void OnBackClicked()
    {
        
    }

    public void GodModeClicked()
    {
        // God mode toggles only in developer builds, and its label stays visible while it is on.
        if (Singleton<BuildSettings>.Instance.DeveloperBuild)
        {
            Singleton<GameManager>.Instance.IsGodMode = !Singleton<GameManager>.Instance.IsGodMode;
            GodModeText.gameObject.SetActive(Singleton<GameManager>.Instance.IsGodMode);
        }
    }
}
