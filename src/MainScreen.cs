using System;
using Bravinor;
using BraviNor.PlatformUtils;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MainScreen : BaseScreen
{
    [SerializeField] private GameObject MainArcadeButtonBlock;
    [SerializeField] private RectTransform MainArcadeButton;
    [SerializeField] private GameObject MainHellButtonBlock;
    [SerializeField] private RectTransform MainHellButton;

    [SerializeField] private GameObject SmallMissionsPlayImage;
    [SerializeField] private GameObject SmallMissionsLockImage;
    [SerializeField] private RectTransform SmallArcadeButton;
    [SerializeField] private RectTransform SmallHellButton;
    [SerializeField] private Text SmallArcadeHellText;

    [SerializeField] private Text LastScoreText;
    [SerializeField] private Text ArcadeRecordScoreText;
    [SerializeField] private Text HellRecordScoreText;
    [SerializeField] private GameObject LastScoreBlock;
    [SerializeField] private GameObject HellRecordScoreBlock;
    [SerializeField] private Text ArcadeRecordText;

    [SerializeField] private RectTransform CoinsBlock;
    [SerializeField] private Text CoinsText;

    [SerializeField] private Image PlayerIcon;
    [SerializeField] private Sprite BrushSprite;
    [SerializeField] private Color BrushColor;

    [SerializeField] private GameObject MissionsHighlight;

    [SerializeField] private GameObject ProgressBar;
    [SerializeField] private Text ProgressBarText;
    [SerializeField] private Image ProgressBarFillImage;
    [SerializeField] private Image ProgressBarRewardIcon;

    [SerializeField] private GameObject NoAdsButton;
    [SerializeField] private GameObject SubscribeButton;
    [SerializeField] private GameObject IAPButtonsBack;

    [SerializeField] private TextEqualer RecordTextEqualer;

    [SerializeField] private Text DeveloperArcadeModeText;

    [SerializeField] private GameObject CrossPromoButton;
    [SerializeField] private Text CrossPromoButtonText;

    private GameMode screenMode;
    private bool showRatePopup;
    private bool? showSubscriptionPopup;

    public void Show(MainScreenShowMode showMode = MainScreenShowMode.Initial, LevelSettings mission = null)
    {
        ViewManager.Instance.SwitchScreen(this);

        var completedTask = ProcessTasks();

        SetMainScreenMode();

        UpdateCoins();
        UpdatePlayerIcon();
        UpdateScores();
        UpdateMissionsButton();
        UpdateTaskProgressBar();

        SetDeveloperText();
        
        NoAdsButton.SetActive(false);
        SubscribeButton.SetActive(false);
        IAPButtonsBack.SetActive(false);

        if (ServerConfig.Instance.CrossPromoBannersUpdated)
        {
            UpdateCrossPromoButton();
        }
        else
        {
            ServerConfig.Instance.OnCrossPromoBannersUpdated += UpdateCrossPromoButton;
        }

        ActivateDailyRewards();

        ShowPrivacyPolicyPopup(() => { 
            AdsController.Instance.Init();
            LoadStoreInformation();
            
            SetSpecialMode(showMode, mission, completedTask, () =>
                {
                    ShowTaskCompletedPopup(completedTask, () => ShowDailyRewardPopup(() => ShowSubscriptionPopup(ShowRatePopup)));
                });
            });

#if UNITY_ANDROID
        if (showMode == MainScreenShowMode.Initial)
        {
            PlayGamesController.Instance.LoginPlayGames();
        }
#endif
    }

    private void LoadStoreInformation()
    {
        ShopManager.Instance.SubscribeForLoadData(() =>
        {
            UpdateIAPButtons();

            AdsController.Instance.ShowBannerAd();
            UpdatePlayerIcon();

            if (ShopManager.Instance.IsSubscriptionDiamondActive)
            {
                ShowSubscriptionRewardPopup();
            }
            else if (showSubscriptionPopup == null)
            {
                showSubscriptionPopup = true;
            }
        });
    }

    private AbstractTask ProcessTasks()
    {
        var completedTask = TasksManager.Instance.MoveNextTaskIfRequired();
        if (completedTask == null) return null;
        
        if (completedTask.MissionsUnlocker && !PlayerData.MissionsUnlocked)
        {
            PlayerData.MissionsUnlocked = true;
            AnalyticsManager.Instance.RegisterMissionsUnlocked();
        }

        return completedTask;
    }

    private void SetMainScreenMode()
    {
        if (!PlayerData.HellUnlocked && PlayerData.ArcadeRecordScore >= GameSettings.HellUnlockScore)
        {
            PlayerData.HellUnlocked = true;
            AnalyticsManager.Instance.RegisterHellUnlocked();
        }

        screenMode = PlayerData.HellUnlocked || BuildSettings.Instance.HellUnlocked ? GameMode.Hell : GameMode.Arcade;

        MainArcadeButton.localScale = Vector3.one;
        MainHellButton.localScale = Vector3.one;

        SmallArcadeButton.localScale = Vector3.one;

        if (screenMode == GameMode.Hell)
        {
            SmallArcadeButton.gameObject.SetActive(true);
            SmallHellButton.gameObject.SetActive(false);
            SmallArcadeHellText.text = LanguageManager.Instance.GetTextValue("main_Arcade");

            MainArcadeButtonBlock.SetActive(false);
            MainHellButtonBlock.SetActive(true);


            LastScoreBlock.SetActive(false);
            HellRecordScoreBlock.SetActive(true);

            ArcadeRecordText.text = LanguageManager.Instance.GetTextValue("main_Arcade");
        }
        else if (screenMode == GameMode.Arcade)
        {
            SmallArcadeButton.gameObject.SetActive(false);
            SmallHellButton.gameObject.SetActive(true);
            SmallArcadeHellText.text = LanguageManager.Instance.GetTextValue("main_Hell");

            MainArcadeButtonBlock.SetActive(true);
            MainHellButtonBlock.SetActive(false);


            LastScoreBlock.SetActive(true);
            HellRecordScoreBlock.SetActive(false);

            ArcadeRecordText.text = LanguageManager.Instance.GetTextValue("main_Best");
        }
        
        RecordTextEqualer.EqualTexts();
    }

    private void UpdateCrossPromoButton()
    {
        CrossPromoButton.SetActive(ViewManager.GetPopup<CrossPromoPopup>().IsReadyToShow());
        CrossPromoButtonText.text = "+" + ServerConfig.Instance.Config.CrossPromo.RewardCoins;
    }

    private void ShowPrivacyPolicyPopup(Action callback)
    {
        if (PlayerData.PrivacyPolicyPopupShown)
        {
            callback?.Invoke();
            return;
        }
        else if (BuildConfigurator.Instance.Common.PrivacyPolicyDisabled)
        {
            PlayerData.PrivacyPolicyPopupShown = true;
            callback?.Invoke();
            return;
        }

        var popup = ViewManager.GetPopup<PrivacyPolicyPopup>();
        popup.SetCloseListener(callback);
        popup.Show();
    }

    private void ShowPermissionsPopup(Action callback)
    {
        var popup = ViewManager.GetPopup<PermissionsPopup>();
        popup.SetCloseListener(callback);
        popup.Show();
    }

    private void SetSpecialMode(MainScreenShowMode mode, LevelSettings mission, AbstractTask completedTask, Action callback)
    {
        showRatePopup = mode == MainScreenShowMode.AfterArcadeRecord || mode == MainScreenShowMode.AfterMissionCompleted || completedTask != null;

        switch (mode)
        {
            case MainScreenShowMode.AfterArcadeRecord:
                var recordPopup = ViewManager.GetPopup<RecordPopup>();
                recordPopup.SetCloseListener(callback);
                recordPopup.Show(mission.IsHell);
                break;
            case MainScreenShowMode.AfterMissionLose:
                ViewManager.GetPopup<MissionsPopup>().Show(mission.MissionId, true);
                callback?.Invoke();
                break;
            case MainScreenShowMode.AfterMissionCompleted:
                ViewManager.GetPopup<MissionsPopup>().Show(mission.MissionId, true);
                
                var completedPopup = ViewManager.GetPopup<MissionCompletedPopup>();
                completedPopup.SetCloseListener(callback);
                completedPopup.Show(mission);
                break;
            default:
                callback?.Invoke();
                break;
        }
        
    }

    private void SetDeveloperText()
    {
        DeveloperArcadeModeText.gameObject.SetActive(false);
    }

    private void ShowTaskCompletedPopup(AbstractTask completedTask, Action callback)
    {
        if (completedTask == null)
        {
            callback?.Invoke();
        }
        else
        {
            var popup = ViewManager.GetPopup<TaskCompletedPopup>();
            popup.SetCloseListener(callback);
            popup.Show(completedTask);
        }
    }

    private void ActivateDailyRewards()
    {
        if (!PlayerData.DailyRewardsActivated && PlayerData.TotalPlaysCount >= ServerConfig.Instance.Config.Game.DailyRewardsActivateGames)
        {
            PlayerData.DailyRewardsActivated = true;
            AnalyticsManager.Instance.RegisterDailyRewardActivated();
        }
    }

    private void ShowSubscriptionRewardPopup()
    {
        if (!ShopManager.Instance.IsSubscriptionDiamondActive || ShopManager.Instance.IsSubscriptionRewardGivenForCurrentDay)
        {
            return;
        }

        if (ViewManager.Instance.CurrentScreen == this && ViewManager.Instance.IsAllPopupsClosed)
        {
            var popup = ViewManager.GetPopup<SubscriptionRewardPopup>();
            popup.Show();
        }
        else
        {
            LeanTween.delayedCall(1f, ShowSubscriptionRewardPopup);
        }
    }

    private void ShowDailyRewardPopup(Action callback)
    {
        if (!PlayerData.DailyRewardsActivated || DailyRewardManager.Instance.IsRewardGivenForCurrentDay)
        {
            callback?.Invoke();
        }
        else
        {
            LeanTween.delayedCall(0.5f, () =>
            {
                var popup = ViewManager.GetPopup<DailyRewardPopup>();
                popup.SetCloseListener(callback);
                popup.Show(); 
            });
        }
    }

    private void ShowSubscriptionPopup(Action callback)
    {
        if (!BuildConfigurator.Instance.Common.SubscriptionEnabled || showSubscriptionPopup == null || !showSubscriptionPopup.Value ||
            ConsoleUtils.Instance.IsFirstLaunch || PlayerData.TotalPlaysCount < 10)
        {
            callback?.Invoke();
            return;
        }

        var popup = ViewManager.GetPopup<SubscriptionDiamondPopup>();
        popup.SetCloseListener(callback);
        popup.Show();
        showSubscriptionPopup = false;
        showRatePopup = false; //rate popup hides popup change
        AnalyticsManager.Instance.RegisterSubscriptionPopupOpened("Auto");
    }

    private void ShowRatePopup()
    {
        var ratePopup = ViewManager.GetPopup<RateGamePopup>();
        if (!showRatePopup || !ratePopup.IsTimeToShow())
        {
            ShowMissionsHighlight();
            showRatePopup = false;
            return;
        }
        
        ratePopup.SetCloseListener(ShowMissionsHighlight);
        ratePopup.Show();
        showRatePopup = false;
    }

    public void OnEnable()
    {
        PlayerData.OnCoinsCountChanged += UpdateCoins;
    }

    public void OnDisable()
    {
        if (PlayerData.OnCoinsCountChanged != null)
        {
            PlayerData.OnCoinsCountChanged -= UpdateCoins;
        }
    }

    private void UpdateScores()
    {
        LastScoreText.text = PlayerData.LastScore.ToString();
        ArcadeRecordScoreText.text = PlayerData.ArcadeRecordScore.ToString();
        HellRecordScoreText.text = PlayerData.HellRecordScore.ToString();
    }

    private void UpdateCoins()
    {
        CoinsText.text = PlayerData.CoinsCount.ToString();
        LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
    }

    private void UpdatePlayerIcon()
    {
        var player = ThemesPlayersManager.Instance.GetCurrentPlayer(null);

        if (player.PlayerId != "PurpleBall")
        {
            player.FillIcon(PlayerIcon);
            PlayerIcon.color = Color.white;
        }
        else
        {
            PlayerIcon.gameObject.SetActive(true);
            PlayerIcon.sprite = BrushSprite;
            PlayerIcon.color = BrushColor;
        }
    }

    private void UpdateMissionsButton()
    {
        if (PlayerData.MissionsUnlocked || BuildSettings.Instance.MissionsUnlocked)
        {
            SmallMissionsPlayImage.gameObject.SetActive(true);
            SmallMissionsLockImage.gameObject.SetActive(false);
        }
        else
        {
            SmallMissionsPlayImage.gameObject.SetActive(false);
            SmallMissionsLockImage.gameObject.SetActive(true);
        }
    }

    private void UpdateTaskProgressBar()
    {
        if (!TasksManager.Instance.HasActiveTask)
        {
            ProgressBar.SetActive(false);
            return;
        }

        ProgressBar.SetActive(true);
        ProgressBarFillImage.fillAmount = TasksManager.Instance.ActiveTaskProgress;
        ProgressBarText.text = TasksManager.Instance.ActiveTaskDescriptionLong;
        TasksManager.Instance.FillActiveTaskRewardIcon(ProgressBarRewardIcon);
    }

    public void ShowMissionsHighlight()
    {
        if (PlayerData.MissionsUnlocked && !PlayerData.MissionsHighlightShowed)
        {
            MissionsHighlight.SetActive(true);
            PlayerData.MissionsHighlightShowed = true;
        }
    }

    public void HideAllHighlights()
    {
        MissionsHighlight.SetActive(false);
    }

    public void LaunchArcade()
    {
        ViewManager.GetScreen<GameScreen>().Show(LevelManager.Instance.Arcade);
    }
    public void LaunchHell()
    {
        ViewManager.GetScreen<GameScreen>().Show(LevelManager.Instance.Hell);
    }

    public void OpenMissions()
    {
        ViewManager.GetPopup<MissionsPopup>().Show(null, false);
    }

    public void OpenStaticTutorial()
    {
        var popup = ViewManager.GetPopup<StaticTutorialPopup>();
        popup.SetCloseListener(LaunchArcade);
        popup.Show(false);
    }
    
    public void UpdateIAPButtons()
    {
        SubscribeButton.SetActive(BuildConfigurator.Instance.Common.SubscriptionEnabled && !ShopManager.Instance.IsSubscriptionDiamondActive);
        NoAdsButton.SetActive(AdsController.Instance.AdsEnabled);
        IAPButtonsBack.SetActive(SubscribeButton.activeSelf || NoAdsButton.activeSelf);
    }

    #region UI Callbacks

    public void OnMainArcadeClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        LeanTween.scale(MainArcadeButton, Vector3.zero, GameSettings.PlayDownscaleTime)
            .setOnComplete(() =>
                {
                    if (!PlayerData.TutorialCompleted && TutorialManager.TutorialType == TutorialType.Static)
                    {
                        var popup = ViewManager.GetPopup<StaticTutorialPopup>();
                        popup.SetCloseListener(LaunchArcade);
                        popup.Show(true);
                    }
                    else
                    {
                        LaunchArcade();
                    }
                });
    }

    public void OnMainHellClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        LeanTween.scale(MainHellButton, Vector3.zero, GameSettings.PlayDownscaleTime)
            .setOnComplete(() =>
                {
                    LaunchHell();
                });
    }

    public void OnSmallArcadeClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        LeanTween.scale(SmallArcadeButton, Vector3.zero, GameSettings.PlayDownscaleTime)
            .setOnComplete(() =>
                {
                    LaunchArcade();
                });
    }

    public void OnSmallHellClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        ViewManager.GetPopup<LockedPopup>().Show(LanguageManager.Instance.GetTextValue("popup_Locked_Hell"));
    }

    public void OnSmallMissionsClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        if (PlayerData.MissionsUnlocked || BuildSettings.Instance.MissionsUnlocked)
        {
            OpenMissions();
        }
        else
        {
            ViewManager.GetPopup<LockedPopup>().Show(LanguageManager.Instance.GetTextValue("popup_Locked_Missions"));
        }
    }

    public void OnSettingsClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        ViewManager.GetPopup<SettingsPopup>().Show();
    }

    public void OnThemesClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        var popup = ViewManager.GetPopup<ThemesPopup>();
        popup.SetCloseListener(UpdatePlayerIcon);
        popup.Show();
    }

    public void OnHelpClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        ViewManager.GetPopup<StaticTutorialPopup>().Show(false);
        AnalyticsManager.Instance.RegisterHelpOpened();
    }

    public void OnBackgroundClicked()
    {
        HideAllHighlights();
    }

    public void OnNoAdsClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        LeanTween.delayedCall(0.1f, NoAdsClickLogic); //delay for sound
    }

    private void NoAdsClickLogic()
    { 
        if (!ApplicationManager.IsInternetAvailable)
        {
            ViewManager.Instance.ShowMessagePopup(LanguageManager.Instance.GetTextValue("util_Error_Title"), LanguageManager.Instance.GetTextValue("util_NoInternet"));
            return;
        }

        ScreenLock.Instance.ShowWaitPanel();
        ShopManager.Instance.BuyItem(InAppManager.InAppItem.RemoveAds, (success, canceled) =>
        {
            ScreenLock.Instance.HideWaitPanel();
            AudioManager.Instance.PlaySound(SoundType.Buy);

            if (success)
            {
                UpdateIAPButtons();
                ViewManager.Instance.ShowMessagePopup(LanguageManager.Instance.GetTextValue("util_Success_Title"), LanguageManager.Instance.GetTextValue("shop_PurchaseSuccess_Text"));
            }
            else if (!canceled)
            {
                ViewManager.Instance.ShowMessagePopup(LanguageManager.Instance.GetTextValue("util_Error_Title"), LanguageManager.Instance.GetTextValue("util_Error_Text"));
            }
        });
    }

    public void OnSubscribeClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        var popup = ViewManager.GetPopup<SubscriptionDiamondPopup>();
        popup.Show();
        AnalyticsManager.Instance.RegisterSubscriptionPopupOpened("Manual");
    }

    public void OnCrossPromoButtonClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
        var popup = ViewManager.GetPopup<CrossPromoPopup>();
        popup.SetCloseListener(UpdateCrossPromoButton);
        popup.Show("Manual");
    }
    
    public void OnLeaderboardsClicked()
    {
        HideAllHighlights();
        AudioManager.Instance.PlaySound(SoundType.ButtonClick);
#if UNITY_ANDROID
        LeanTween.delayedCall(0.1f, PlayGamesController.Instance.OpenLeaderboards);
#endif
    }

	public override void OnBackClicked()
    {
        HideAllHighlights();
        Application.Quit();
    }

    public void DeveloperAddCoins()
    {
        if (BuildSettings.Instance.DeveloperBuild)
        {
            PlayerData.CoinsCount += 500;
        }
    }

    public void DeveloperSwitchAB()
    {
    }

    #endregion
}
