// Stands in for the game's Unity scene (and the prefabs and settings it references): the managers,
// the screens and popups under the ViewManager, the levels, themes, players, tasks and prizes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneTools;

/// <summary>
/// Builds the whole scene from code: the camera, build settings, managers, themes, players, levels,
/// tasks, screens and popups, and wires the buttons.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Used both as the open upper end of ring intervals and as the ring count of endless levels.
	/// </summary>
	private const int Endless = 100000;

	public static void Build(params string[] buildFlags)
	{
		// Everything in Build is created between BeginLoad here and EndLoad at the end.
		UnityHost.BeginLoad();
		// "DynamicTutorial" only picks the tutorial type and is excluded from the BuildSettings
		// loop below.
		TutorialManager.TutorialType = buildFlags.Contains("DynamicTutorial") ? TutorialType.Dynamic : TutorialType.Static;

		var camera = Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = 5f;

		var build = Add<BuildSettings>("BuildSettings");
		build.BuildType = BuildConfigurator.BuildType.GooglePlay;
		build.StatisticsCollection = true;
		// Every other flag must name a bool member of BuildSettings and sets it to true. For
		// example, "DeveloperBuild" shows the daily reward respin button; an unknown or non-bool
		// name throws ArgumentException.
		foreach (var flag in buildFlags.Where(f => f != "DynamicTutorial"))
		{
			if (!Has(build, flag) || !(Get(build, flag) is bool))
			{
				throw new ArgumentException("unknown build flag: " + flag);
			}
			Set(build, flag, true);
		}

		Add<ServerConfig>("ServerConfig");
		Add<Bravinor.ConsoleUtils>("ConsoleUtils");
		Add<AnalyticsManager>("AnalyticsManager");
		Add<AdsController>("AdsController");
		Add<InAppManager>("InAppManager");
		Add<ShopManager>("ShopManager");
		Add<NotificationManager>("NotificationManager");
		Add<PlayGamesController>("PlayGamesController");

		var prices = Add<PricesManager>("PricesManager");
		prices.StandartThemePrice = 300;
		prices.SpecialThemePrice = 800;
		prices.MissionReward = 150;

		var audio = Add<AudioManager>("AudioManager");
		// Creates one blank clip per SoundType name, in enum declaration order.
		audio.sounds = Enum.GetNames(typeof(SoundType)).Select(BlankClip).ToArray();
		audio.music = BlankClip("music");

		var themesPlayers = Add<ThemesPlayersManager>("ThemesPlayersManager");
		// Themes are created under the ThemesPlayersManager, while players are separate prefabs;
		// both dictionaries are reused later by key for prizes, rewards and special levels.
		var themes = BuildThemes(themesPlayers.transform);
		var players = BuildPlayers();
		themesPlayers.Themes = themes.Values.ToList();
		themesPlayers.Players = players.Values.ToList();

		var daily = Add<DailyRewardManager>("DailyRewardManager");
		// The chances add up to 100 (30 + 25 + 15 + 15 + 15), two prizes are items, and the rest
		// are coin amounts.
		daily.Prizes = new List<DailyRewardPrize>
		{
			new DailyRewardPrize { CoinsCount = 50, Chance = 30 },
			new DailyRewardPrize { CoinsCount = 100, Chance = 25 },
			new DailyRewardPrize { CoinsCount = 200, Chance = 15 },
			new DailyRewardPrize { PlayerPrize = players["GreenBall"], Chance = 15 },
			new DailyRewardPrize { ThemePrize = themes["BlueSimple"], Chance = 15 },
		};

		// Levels and tasks come after themes and players because they look them up by key; an
		// unknown key throws KeyNotFoundException.
		BuildLevels(Add<LevelManager>("LevelManager"), themes, players);
		BuildTasks(Add<TasksManager>("TasksManager"), themes, players);

		var screenLock = Add<ScreenLock>("ScreenLock");
		// Views are built after audio and build settings: settings toggles bind to AudioManager
		// methods, and the respin button follows DeveloperBuild.
		var game = BuildViews(Add<ViewManager>("ViewManager"), audio, build);

		// The GameManager is created after the views and receives the ring, hole, enemy and item
		// prefabs.
		GamePrefabs.SetupGameManager(Add<GameManager>("GameManager"));
		var tutorial = Add<TutorialManager>("TutorialManager");
		GamePrefabs.SetupTutorial(tutorial);
		Nest(tutorial, "TutorialOverlayUI", "TutorialText", "TutorialButton");
		Add<PlayerController>("PlayerController");
		Add<ApplicationManager>("ApplicationManager");

		// Fill runs over a snapshot list of all scene objects, taken once every manager and view
		// exists.
		foreach (var go in SceneObjects().ToList())
		{
			Fill(go);
		}
		// Both FakeArcadeBlock texts are cleared after the Fill pass.
		var arcadeBlock = (Component)Get(game, "FakeArcadeBlock");
		Set(arcadeBlock, "TitleText", null);
		Set(arcadeBlock, "DescriptionText", null);

		// The lock's Blocker and WaitPanel and the tutorial overlays start inactive; the tutorial
		// button then calls OnOverlayClicked.
		Off(screenLock, "Blocker", "WaitPanel");
		Off(tutorial, "TutorialOverlay", "TutorialOverlayUI");
		Wire(tutorial, "TutorialButton", "OnOverlayClicked");
		UnityHost.EndLoad();
	}

	private static Dictionary<string, GameTheme> BuildThemes(Transform parent)
	{
		var themes = new Dictionary<string, GameTheme>();
		// Subscription themes are also marked DisabledForPurchase; only RedSpecial is special.
		void Theme(string id, Color back, Color ring, Color wall, bool special = false, bool subscription = false)
		{
			var theme = Add<GameTheme>(id, parent);
			theme.Icon = BlankSprite;
			theme.BackColor = back;
			theme.RingColor = ring;
			theme.WallColor = wall;
			theme.IsSpecial = special;
			theme.PurchaseForSubscription = subscription;
			theme.DisabledForPurchase = subscription;
			themes[id] = theme;
		}
		Theme("YellowSimple", new Color(0.98f, 0.82f, 0.25f), new Color(0.35f, 0.2f, 0.55f), Color.white);
		Theme("BlueSimple", new Color(0.3f, 0.6f, 0.95f), new Color(0.1f, 0.15f, 0.4f), Color.white);
		Theme("RedSpecial", new Color(0.85f, 0.2f, 0.25f), new Color(0.3f, 0.05f, 0.1f), new Color(1f, 0.85f, 0.4f), special: true);
		Theme("StarNightTexture", new Color(0.05f, 0.05f, 0.2f), new Color(0.6f, 0.6f, 0.9f), new Color(1f, 1f, 0.8f), subscription: true);
		return themes;
	}

	private static Dictionary<string, AbstractPlayer> BuildPlayers()
	{
		var players = new Dictionary<string, AbstractPlayer>();
		// Purchase flags follow from the arguments: money sets PurchaseForMoney and PurchaseType,
		// and IsSpecial is set for money or subscription players.
		AbstractPlayer Player(string id, bool shield = false, InAppManager.InAppItem money = InAppManager.InAppItem.NoItem, bool subscription = false)
		{
			var player = GamePrefabs.CreatePlayer(id, shield);
			player.Icon = BlankSprite;
			player.DescriptionKey = "player_" + id + "_Desc";
			player.SpecialAbility = shield ? PlayerSpecialAbility.ShieldX1 : PlayerSpecialAbility.None;
			player.PurchaseForMoney = money != InAppManager.InAppItem.NoItem;
			player.PurchaseType = money;
			player.PurchaseForSubscription = subscription;
			player.IsSpecial = player.PurchaseForMoney || subscription;
			// Shielded, money and subscription players are disabled for purchase. For example,
			// ShieldBall is disabled but not special, Taxi is both, and PurpleBall is neither.
			player.DisabledForPurchase = shield || player.PurchaseForMoney || subscription;
			return players[id] = player;
		}
		Player("PurpleBall");
		// GreenBall's price is set on the returned player after creation; the other players get no
		// price here.
		Player("GreenBall").Price = 500;
		Player("ShieldBall", shield: true);
		Player("Taxi", money: InAppManager.InAppItem.PlayerTaxi);
		Player("Panda", money: InAppManager.InAppItem.PlayerPanda);
		Player("UFO", money: InAppManager.InAppItem.PlayerUFO);
		Player("Morfer", money: InAppManager.InAppItem.PlayerMorfer);
		Player("MadChicken", subscription: true);
		return players;
	}

	/// <summary>
	/// Static is true only when both ends match: I(8) gives Static with 8 to 8, and I(1, 2) gives a
	/// range.
	/// </summary>
	private static MinMaxInterval I(int min, int max) => new MinMaxInterval { Static = min == max, Min = min, Max = max };

	private static MinMaxInterval I(int value) => I(value, value);

	/// <summary>
	/// A positive perRing picks IncreaseByRing; a max of 0 falls back to the start. For example,
	/// Speed(80) is constant with a maximum of 80, and Speed(80, 130f, 1.5f) rises by 1.5 per ring
	/// up to 130.
	/// </summary>
	private static SpeedSettings Speed(int start, float max = 0f, float perRing = 0f) => new SpeedSettings
	{
		SpeedType = perRing > 0f ? MoveableSpeedType.IncreaseByRing : MoveableSpeedType.Constant,
		StartSpeed = I(start),
		MaxSpeed = max > 0f ? max : start,
		IncreasePerRing = perRing,
	};

	/// <summary>
	/// Holes, coins and enemies apply from fromRing up to Endless.
	/// </summary>
	private static HolesSettings Holes(int fromRing, int min, int max, int sizeMin, int sizeMax) =>
		new HolesSettings { RingsInterval = I(fromRing, Endless), Count = I(min, max), Size = I(sizeMin, sizeMax) };

	private static CoinsSettings Coins(int fromRing, int min, int max) =>
		new CoinsSettings { RingsInterval = I(fromRing, Endless), Count = I(min, max) };

	/// <summary>
	/// With the defaults, Enemies(0, 0, 0) yields a count of exactly 0, which switches that enemy
	/// type off.
	/// </summary>
	private static EnemySettings Enemies(int fromRing, int min, int max, int speedMin = 30, int speedMax = 50, int angleMin = 40, int angleMax = 70) =>
		new EnemySettings { RingsInterval = I(fromRing, Endless), Count = I(min, max), Speed = I(speedMin, speedMax), PendulumAngle = I(angleMin, angleMax) };

	/// <summary>
	/// Unlike the settings helpers, a scheme covers the closed interval from fromRing to toRing.
	/// </summary>
	private static EnemiesRingScheme Scheme(int fromRing, int toRing, params EnemyType[] enemies) =>
		new EnemiesRingScheme { RingsInterval = I(fromRing, toRing), Enemies = enemies.ToList() };

	private static LevelSettings Level(Transform parent, string name, GameMode mode, Action<LevelSettings> setup)
	{
		var l = Add<LevelSettings>(name, parent);
		l.ArcadeMode = mode;
		// Only missions get a description key, "missions_" plus the level name plus "_Desc", and
		// only missions get FixedRings.
		l.DescriptionKey = mode == GameMode.Mission ? "missions_" + name + "_Desc" : string.Empty;
		l.InfoPanel = LevelInfoPanel.PlayerScores;
		// The defaults describe an 8-ring level with one hole of size 32 to 40, constant speed 80,
		// up to two coins from ring 1, and no enemies.
		l.RingsCount = I(8);
		l.FixedRings = mode == GameMode.Mission;
		l.MixOneThemeRings = 5;
		l.MixThemesList = new List<GameTheme>();
		l.HolesSettingsList = new List<HolesSettings> { Holes(0, 1, 1, 32, 40) };
		l.HolesAutoChangeStateStartDelay = I(1, 2);
		l.HolesAutoChangeStateOpenedTime = 2f;
		l.HolesAutoChangeStateClosedTime = 1.5f;
		l.HolesAutoChangeStateChangeTime = 0.3f;
		l.HolesManualOpenDelay = 1f;
		l.HolesManualOpeningTime = 0.3f;
		l.HolesManualClosingTime = 0.3f;
		l.FinalHoleAutoChangeStateStartDelay = I(1, 2);
		l.FinalHoleAutoChangeStateOpenedTime = 2f;
		l.FinalHoleAutoChangeStateClosedTime = 1.5f;
		l.FinalHoleAutoChangeStateChangeTime = 0.3f;
		l.FinalHoleManualOpenDelay = 1f;
		l.FinalHoleManualOpeningTime = 0.3f;
		l.PlayerSpeedSettings = Speed(80);
		l.CoinsSettingsList = new List<CoinsSettings> { Coins(1, 0, 2) };
		l.OneSidedSawStaticSettings = Enemies(0, 0, 0);
		l.OneSidedSawPendulumSettings = Enemies(0, 0, 0);
		l.TwoSidedSawPendulumSettings = Enemies(0, 0, 0);
		l.BallNormalSettings = Enemies(0, 0, 0);
		l.EnemySchemes = new List<EnemiesRingScheme>();
		// setup runs last, so anything it assigns replaces the defaults above.
		setup(l);
		return l;
	}

	private static void BuildLevels(LevelManager manager, Dictionary<string, GameTheme> themes, Dictionary<string, AbstractPlayer> players)
	{
		// Arcade levels and Hell are stored on the LevelManager; missions only live under the
		// MissionsContainer transform.
		var arcades = Child("Arcade", manager.transform).transform;
		// Turns a level endless with coins. The second hole setting starts at ring 10 with smaller
		// holes (26 to 34), and two-sided pendulums are capped at 1 whatever maxCount is.
		void Arcade(LevelSettings l, int speed, float maxSpeed, float perRing, int sawFrom, int pendulumFrom, int twoSidedFrom, int ballFrom, int maxCount)
		{
			l.RingsCount = I(Endless);
			l.CoinsEnabled = true;
			l.HolesSettingsList = new List<HolesSettings> { Holes(0, 1, 2, 30, 40), Holes(10, 1, 2, 26, 34) };
			l.PlayerSpeedSettings = Speed(speed, maxSpeed, perRing);
			l.OneSidedSawStaticSettings = Enemies(sawFrom, 0, maxCount);
			l.OneSidedSawPendulumSettings = Enemies(pendulumFrom, 0, maxCount, 40, 60);
			l.TwoSidedSawPendulumSettings = Enemies(twoSidedFrom, 0, 1, 30, 50, 30, 60);
			l.BallNormalSettings = Enemies(ballFrom, 0, maxCount, 20, 40);
		}
		// For example, ArcadeEasy runs at speed 80 rising 1.5 per ring to 130. Static saws start
		// at ring 2, pendulums at 5, two-sided at 10 and balls at 15, with at most 1 of each.
		Set(manager, "arcadeEasy", Level(arcades, "ArcadeEasy", GameMode.Arcade, l => Arcade(l, 80, 130f, 1.5f, 2, 5, 10, 15, 1)));
		Set(manager, "arcadeHard", Level(arcades, "ArcadeHard", GameMode.Arcade, l =>
		{
			Arcade(l, 90, 150f, 2f, 1, 3, 6, 8, 2);
			l.EnemySchemesEnabled = true;
			// The schemes cover ring ranges 1–4, 5–9, 10–19 and 20 to Endless back to back, adding
			// enemy kinds as rings rise.
			l.EnemySchemes = new List<EnemiesRingScheme>
			{
				Scheme(1, 4, EnemyType.OneSidedSawStatic),
				Scheme(5, 9, EnemyType.OneSidedSawStatic, EnemyType.OneSidedSawPendulum),
				Scheme(10, 19, EnemyType.OneSidedSawPendulum, EnemyType.TwoSidedSawPendulum),
				Scheme(20, Endless, EnemyType.TwoSidedSawPendulum, EnemyType.BallNormal, EnemyType.OneSidedSawPendulum),
			};
		}));
		Set(manager, "arcadesAdaptive", new List<LevelSettings>
		{
			Level(arcades, "ArcadeAdaptive1", GameMode.Arcade, l => Arcade(l, 75, 120f, 1f, 3, 6, 12, 18, 1)),
			Level(arcades, "ArcadeAdaptive2", GameMode.Arcade, l => Arcade(l, 85, 140f, 2f, 2, 4, 8, 10, 2)),
		});
		// Hell sits directly under the LevelManager, and its hole and coin lists replace the ones
		// Arcade set.
		manager.Hell = Level(manager.transform, "Hell", GameMode.Hell, l =>
		{
			Arcade(l, 120, 200f, 3f, 1, 2, 4, 5, 2);
			l.HolesSettingsList = new List<HolesSettings> { Holes(0, 1, 1, 28, 35) };
			l.CoinsSettingsList = new List<CoinsSettings> { Coins(1, 1, 2) };
		});

		var missions = Child("Missions", manager.transform).transform;
		Set(manager, "MissionsContainer", missions);
		// Mission levels are created in order Mission1 to Mission6; their return values are not
		// kept, so the container's children are their only reference.
		Level(missions, "Mission1", GameMode.Mission, l =>
		{
			l.InfoPanel = LevelInfoPanel.RingsTillFinish;
			l.RingsCount = I(6);
			l.HolesSettingsList = new List<HolesSettings> { Holes(0, 1, 1, 36, 40) };
			l.OneSidedSawStaticSettings = Enemies(2, 0, 1);
		});
		Level(missions, "Mission2", GameMode.Mission, l =>
		{
			l.InfoPanel = LevelInfoPanel.UncollectedCoins;
			l.RingsCount = I(5);
			l.SpecialGoal = LevelSpecialGoal.CollectAllCoins;
			l.CheckCoinsOnEachRing = true;
			l.CoinsEnabled = true;
			l.CoinsSettingsList = new List<CoinsSettings> { Coins(0, 2, 2) };
			// Reward and recommended players and themes are taken from the dictionaries built
			// earlier, so the same prefab instance is shared with the players list.
			l.RewardPlayer = players["ShieldBall"];
		});
		Level(missions, "Mission3", GameMode.Mission, l =>
		{
			l.InfoPanel = LevelInfoPanel.LevelTimer;
			l.LimitedTime = true;
			l.LevelTime = 25f;
			l.RecommendedPlayer = players["GreenBall"];
			l.OneSidedSawPendulumSettings = Enemies(1, 1, 1, 40, 60);
		});
		Level(missions, "Mission4", GameMode.Mission, l =>
		{
			l.InfoPanel = LevelInfoPanel.RingsTillFinish;
			l.RingsCount = I(6);
			l.FinalHoleRule = FinalHoleRule.RemoteKey;
			l.RemoteKeyRingIndex = 3;
			l.HolesManualClose = HoleManualCloseMode.AfterPass;
			l.BallNormalSettings = Enemies(2, 0, 1, 20, 40);
		});
		Level(missions, "Mission5", GameMode.Mission, l =>
		{
			l.RingsCount = I(6);
			// Mission5 uses StartRing 5 and LevelDirectionMode.OutsideRings within its 6 rings.
			l.StartRing = 5;
			l.LevDir = LevelDirectionMode.OutsideRings;
			l.HolesManualOpen = HoleManualOpenMode.CommonHoles;
			l.OneSidedSawStaticSettings = Enemies(0, 0, 1);
			l.RewardTheme = themes["RedSpecial"];
		});
		Level(missions, "Mission6", GameMode.Mission, l =>
		{
			l.InfoPanel = LevelInfoPanel.RingsTillFinish;
			l.HolesAutoChangeState = HoleAutoChangeStateMode.All;
			l.FinalHoleAutoChangeStateInitialState = HoleAutoChangeStateInitialState.Closed;
			l.ThemeMode = LevelThemeMode.Special;
			l.SpecialTheme = themes["RedSpecial"];
			l.PlayerMode = LevelPlayerMode.Special;
			l.SpecialPlayer = players["ShieldBall"];
			l.TwoSidedSawPendulumSettings = Enemies(1, 0, 1, 30, 50, 30, 60);
			l.BallNormalSettings = Enemies(3, 0, 1, 20, 40);
		});
	}

	private static void BuildTasks(TasksManager manager, Dictionary<string, GameTheme> themes, Dictionary<string, AbstractPlayer> players)
	{
		var container = Child("Tasks", manager.transform).transform;
		Set(manager, "TasksContainer", container);
		// Every task is an Arcade task with a description key of "tasks_Task" plus its number plus
		// "_Desc".
		T Task<T>(int number, int target) where T : AbstractTask
		{
			var task = Add<T>("Task" + number, container);
			task.GameMode = GameMode.Arcade;
			task.Target = target;
			task.DescriptionKey = "tasks_Task" + number + "_Desc";
			return task;
		}
		Task<ScoreTask>(1, 10).RewardCoins = 100;
		Task<CoinsTask>(2, 30).RewardPlayer = players["GreenBall"];
		var unlocker = Task<ScoreTask>(3, 15);
		// Task3 is the only task marked as a missions unlocker.
		unlocker.MissionsUnlocker = true;
		unlocker.RewardTheme = themes["BlueSimple"];
	}

	private static GameScreen BuildViews(ViewManager manager, AudioManager audio, BuildSettings build)
	{
		// Every screen and popup root is sized to the current Screen width and height.
		var size = new Vector2(Screen.width, Screen.height);
		T View<T>(Type type) where T : Component
		{
			// The component type comes from the Type argument, and the cast to T fails if it is
			// not a T.
			var view = (T)Child(type.Name, manager.transform, false).AddComponent(type);
			((RectTransform)view.transform).sizeDelta = size;
			return view;
		}
		var screens = new List<BaseScreen> { View<BaseScreen>(typeof(MainScreen)), View<BaseScreen>(typeof(GameScreen)) };
		// Takes every concrete BasePopup subclass in that assembly, sorted by type name, so the
		// Popups order does not depend on reflection order.
		var popups = typeof(BasePopup).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(BasePopup)) && !t.IsAbstract)
			.OrderBy(t => t.Name)
			.Select(View<BasePopup>)
			.ToList();
		Set(manager, "Screens", screens);
		Set(manager, "Popups", popups);

		// Index 0 is the MainScreen and index 1 the GameScreen, as listed above.
		var main = (MainScreen)screens[0];
		Wire(main, "Background", "OnBackgroundClicked");
		Nest(main, "MainArcadeButtonBlock", "MainArcadeButton");
		Nest(main, "MainHellButtonBlock", "MainHellButton");
		Nest(main, "LastScoreBlock", "LastScoreText");
		Nest(main, "HellRecordScoreBlock", "HellRecordScoreText");
		Nest(main, "CoinsBlock", "CoinsText");
		Nest(main, "ProgressBar", "ProgressBarText", "ProgressBarFillImage", "ProgressBarRewardIcon");
		Nest(main, "CrossPromoButton", "CrossPromoButtonText");
		Off(main, "MissionsHighlight", "CrossPromoButton");
		Wire(main, "MainArcadeButton", "OnMainArcadeClicked");
		Wire(main, "MainHellButton", "OnMainHellClicked");
		Wire(main, "SmallArcadeButton", "OnSmallArcadeClicked");
		Wire(main, "SmallHellButton", "OnSmallHellClicked");
		Wire(main, "NoAdsButton", "OnNoAdsClicked");
		Wire(main, "SubscribeButton", "OnSubscribeClicked");
		Wire(main, "CrossPromoButton", "OnCrossPromoButtonClicked");
		// PlayerIcon is placed under the ThemesButton, and the two small missions images under the
		// SmallMissionsButton.
		Slot(main, "PlayerIcon", Wire(main, "ThemesButton", "OnThemesClicked").transform);
		var missions = Wire(main, "SmallMissionsButton", "OnSmallMissionsClicked").transform;
		Slot(main, "SmallMissionsPlayImage", missions);
		Slot(main, "SmallMissionsLockImage", missions);
		Wire(main, "SettingsButton", "OnSettingsClicked");
		Wire(main, "HelpButton", "OnHelpClicked");
		Wire(main, "LeaderboardsButton", "OnLeaderboardsClicked");
		Wire(main, "DeveloperAddCoinsButton", "DeveloperAddCoins");
		Wire(main, "DeveloperSwitchABButton", "DeveloperSwitchAB");
		Set(main, "BrushColor", new Color(0.55f, 0.3f, 0.85f));
		// The equaler is given both arcade record texts.
		Set(Slot(main, "RecordTextEqualer").GetComponent<TextEqualer>(), "Texts", new List<Text>
		{
			Slot(main, "ArcadeRecordText").GetComponent<Text>(), Slot(main, "ArcadeRecordScoreText").GetComponent<Text>(),
		});

		var game = (GameScreen)screens[1];
		// Nesting order matters: CoinsBlock and ActiveTaskBlock are moved under GameUIBlock first,
		// then their texts under them.
		Nest(game, "GameUIBlock", "ScoreBlock", "CoinsBlock", "GodModeText", "ActiveTaskBlock");
		Nest(game, "CoinsBlock", "CoinsText");
		Nest(game, "ActiveTaskBlock", "ActiveTaskText");
		Nest(game, "MainScreenUI", "FakeArcadeBlock", "FakeMissionBlock");
		// The pause overlay, active task block and both fake main blocks start inactive.
		Off(game, "PauseOverlay", "ActiveTaskBlock", "FakeArcadeBlock", "FakeMissionBlock");
		Wire(game, "PauseOverlay", "ResumeFromPause");
		// The god mode button is created and then moved under GameUIBlock, keeping its local
		// transform values.
		Wire(game, "GodModeButton", "GodModeClicked").transform.SetParent(Slot(game, "GameUIBlock").transform, false);
		foreach (var block in new[] { "FakeArcadeBlock", "FakeMissionBlock" })
		{
			// Each fake main block's Circle is sized 400 by 400.
			var fake = (GameScreenFakeMainBlock)Get(game, block);
			((RectTransform)Slot(fake, "Circle").transform).sizeDelta = new Vector2(400f, 400f);
		}
		var score = (ScoreBlock)Get(game, "ScoreBlock");
		Nest(score, "ScoreRecordBlock", "ScoreRecordText", "CrownImage", "HornsImage");
		Nest(score, "ScoreNoRecordBlock", "ScoreNoRecordText");
		Nest(score, "RingsTillFinishBlock", "RingsTillFinishText");
		Nest(score, "UncollectedCoinsBlock", "UncollectedCoinsText", "CoinsBlockTransform");
		Nest(score, "LevelTimerBlock", "LevelTimerText", "TimerAnimationImage");
		Off(score, "ScoreRecordBlock", "ScoreAnimationCircle");

		foreach (var popup in popups)
		{
			// A coin text is nested only when the popup has both a CoinsBlock field and that text
			// field.
			foreach (var text in new[] { "CoinsText", "RewardCoinsText" }.Where(f => Has(popup, "CoinsBlock") && Has(popup, f)))
			{
				Nest(popup, "CoinsBlock", text);
			}
			if (popup is StandartPopup)
			{
				// Record, continue, rate, base reward and daily reward popups get a Background
				// button that is disabled, so clicking it is reported as disabled.
				var closable = !(popup is RecordPopup || popup is ContinueGamePopup || popup is RateGamePopup || popup is BaseRewardPopup || popup is DailyRewardPopup);
				Wire(popup, "Background", "OnCloseClicked").enabled = closable;
			}
			else
			{
				// Popups that are not StandartPopup close through a CloseButton instead of the
				// background.
				Wire(popup, "CloseButton", "OnCloseClicked");
			}
			switch (popup)
			{
				case PrivacyPolicyPopup p:
					Wire(p, "PrivacyPolicyButton", "OnPrivacyPolicyClick");
					break;
				case SettingsPopup p:
					Wire(p, "RestoreButton", "OnRestoreClicked");
					foreach (var name in new[] { "Sound", "Music" })
					{
						var toggle = Add<Toggle>(name + "Toggle", p.transform);
						// Each toggle calls AudioManager.OnOffSound or OnOffMusic with its bool;
						// Delegate.CreateDelegate throws if that method is missing.
						toggle.onValueChanged.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), audio, "OnOff" + name));
					}
					break;
				case ContinueGamePopup p:
					Slot(p, "ButtonOutlineImage", Wire(p, "PlayButton", "OnPlayClicked").transform);
					break;
				case CrossPromoPopup p:
					Wire(p, "OpenButton", "OnOpenClicked");
					break;
				case RateGamePopup p:
					Wire(p, "RateButton", "OnRateClicked");
					break;
				case DailyRewardPopup p:
					Nest(p, "PrizeLineBlock", "PrizeLineMover");
					Nest(p, "PrizeLineMover", "PrizeLinePart1", "PrizeLinePart2");
					Nest(p, "PlayButtonBlock", "PlayButton");
					Wire(p, "BackCloseButton", "OnBackClicked");
					Wire(p, "PlayButton", "OnPlayClicked");
					// The prize block prefab is passed false, so it gets no Button of its own.
					Set(p, "DailyRewardPrizeBlockPrefab", Prefab<DailyRewardPrizeBlock>("DailyRewardPrizeBlock", false).gameObject);
					// The developer's respin, after the come-tomorrow message.
					var respin = Wire(p, "RespinButton", "OnRespinClicked");
					respin.transform.SetParent(Slot(p, "ComeTomorrowBlock").transform, false);
					// The respin button is active only when the DeveloperBuild flag was passed.
					respin.gameObject.SetActive(build.DeveloperBuild);
					break;
				case DailyRewardPrizePopup p:
					Wire(p, "OneMoreTimeButton", "OnOneMoreClicked");
					break;
				case PlayerPurchasePopup p:
					Nest(p, "PriceButton", "PriceBlock");
					Nest(p, "IAPButton", "IAPPriceText");
					Wire(p, "PriceButton", "OnPurchaseClicked");
					Wire(p, "IAPButton", "OnIAPPurchaseClicked");
					break;
				case ThemePurchasePopup p:
					Nest(p, "PriceButton", "PriceBlock");
					Wire(p, "PriceButton", "OnPurchaseClicked");
					break;
				case SubscriptionDiamondPopup p:
					Nest(p, "IAPButton", "IAPPriceText");
					Wire(p, "IAPButton", "OnIAPPurchaseClicked");
					break;
				case MissionStartPopup p:
					Nest(p, "RecommendedPlayerBlock", "RecommendedPlayerIcon", "RecommendedPlayerDescription");
					Wire(p, "PlayButton", "OnPlayClicked");
					Wire(p, "RecommendedPlayerBlock", "OnRecommendedPlayerClicked");
					break;
				case MissionsPopup p:
					var item = Prefab<MissionItem>("MissionItem");
					Set(item, "NotCompletedColor", Color.white);
					Set(item, "CompletedColor", new Color(0.4f, 0.85f, 0.4f));
					Set(p, "MissionItemPrefab", item.gameObject);
					break;
				case ThemesPopup p:
					Wire(p, "ThemesTabButton", "OnThemesTabClicked");
					Wire(p, "PlayersTabButton", "OnPlayersTabClicked");
					// Theme and player list items are clickable prefabs whose Button calls their
					// OnClick.
					Set(p, "ThemeItemPrefab", Prefab<ThemeItem>("ThemeItem").gameObject);
					Set(p, "PlayerItemPrefab", Prefab<PlayerItem>("PlayerItem").gameObject);
					break;
			}
		}
		return game;
	}

	/// <summary>A list item prefab whose own Button calls its OnClick.</summary>
	private static T Prefab<T>(string name, bool clickable = true) where T : Component
	{
		var prefab = UnityHost.CreatePrefab(name).AddComponent<T>();
		Fill(prefab.gameObject);
		if (clickable)
		{
			// A null field makes Wire put the Button on the prefab's own object.
			Wire(prefab, null, "OnClick");
		}
		return prefab;
	}

	/// <summary>Puts the objects of the child fields under the object of the parent field.</summary>
	private static void Nest(Component owner, string parent, params string[] children)
	{
		var parentObject = Slot(owner, parent);
		foreach (var child in children)
		{
			// Each child field's object is placed under the parent field's object through Slot.
			Slot(owner, child, parentObject.transform);
		}
	}

	private static void Off(Component owner, params string[] fields)
	{
		foreach (var field in fields)
		{
			// Each field's object is switched off in the given order.
			Slot(owner, field).SetActive(false);
		}
	}

	/// <summary>A Button on the object of the field, or of a child of that name when the owner has no such field (or on the
	/// owner's own object), whose click calls the owner's method.</summary>
	private static Button Wire(Component owner, string field, string method)
	{
		// The button object is chosen in this order: the owner itself for a null field, then the
		// field's object, then a direct child with that name, and finally a new child.
		var go = field == null ? owner.gameObject : Has(owner, field) ? Slot(owner, field)
			: owner.transform.Cast<Transform>().FirstOrDefault(t => t.name == field)?.gameObject ?? Child(field, owner.transform);
		// An existing Button is reused, so wiring the same object twice adds a second listener to
		// one button.
		var button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
		// Delegate.CreateDelegate throws ArgumentException when the owner has no matching
		// parameterless method of that name.
		button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), owner, method));
		return button;
	}
}
