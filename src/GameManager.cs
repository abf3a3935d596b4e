/*
 * Builds a level from LevelSettings as a chain of rings with holes, enemies, coins and a key, runs
 * the frame loop, and ends the run. PrepareGame must come before StartGame, which either plays the
 * ring fly-in or goes straight to Playing; apart from that fly-in, Update works only while
 * Playing. The player's ring changes come in through HandlePlayerRingChanged, which extends
 * endless levels, rescales every ring and may lose or win the run. A loss passes through the death
 * animation and a continue offer before EndRun records scores, plays and rewards and shows the
 * main screen. PrepareGame and EndRun both call ClearGame, so each run starts from an empty ring
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Builds and runs one level: rings with their holes, enemies and items, the player, the counters
/// and the timer; then losing, the second chance and the end of the run.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// UpdateEndlessRings keeps one ring more than this behind the player's ring, so with 1 the
	/// ring two absolute steps behind survives.
	/// </summary>
	public const int VisibleRingsBefore = 1;
	/// <summary>
	/// Endless levels keep rings up to this many IndexFromStart steps past the player's ring;
	/// PrepareGame builds them from 0 to StartRing + 5.
	/// </summary>
	private const int VisibleRingsAfter = 5;
	/// <summary>
	/// Seconds between reaching the end and EndRun(true); the state is already Finished then, so
	/// Update does nothing meanwhile.
	/// </summary>
	private const float WinDelay = 0.4f;

	[SerializeField] private Ring RingPrefab;
	[SerializeField] private Hole HolePrefab;
	[SerializeField] private BaseEnemy OneSidedSawStaticPrefab;
	[SerializeField] private BaseEnemy OneSidedSawPendulumPrefab;
	[SerializeField] private BaseEnemy TwoSidedSawPendulumPrefab;
	[SerializeField] private BaseEnemy BallNormalPrefab;
	[SerializeField] private Coin CoinPrefab;
	[SerializeField] private RemoteKey RemoteKeyPrefab;
	[SerializeField] private FakePlayer FakePlayerPrefab;

	/// <summary>
	/// Ordered by AbsoluteIndex: rings are appended at the end and removed from the front, and
	/// neighbours are linked through PreviousRing and NextRing.
	/// </summary>
	private readonly List<Ring> rings = new List<Ring>();
	private bool tutorialMode;
	/// <summary>
	/// Set by the first second chance; after that OfferContinue ends the run unless the server
	/// config allows unlimited continues.
	/// </summary>
	private bool continueUsed;
	private bool remoteKeyCollected;
	/// <summary>
	/// Only fixed levels get one; it stays null in endless levels, where UpdateFinalHoleLock does
	/// nothing.
	/// </summary>
	private Hole finalHole;
	/// <summary>
	/// Kept from LoseGame for the mission-fail analytics in EndRun.
	/// </summary>
	private LoseCause loseCause;
	/// <summary>
	/// -1 means idle; otherwise seconds into the start fly-in, advanced by Update while the state
	/// is still Prepared.
	/// </summary>
	private float startAnimationTime = -1f;
	/// <summary>
	/// -1 means no rescale animation; it advances only while Playing.
	/// </summary>
	private float ringAnimationTime = -1f;
	private Action startCallback;

	/// <summary>
	/// Static and not reset by ClearGame, so it still holds the last level between runs.
	/// </summary>
	public static LevelSettings LevelSettings { get; private set; }

	public GameState GameState { get; private set; }

	public AbstractPlayer Player;
	public FakePlayer FakePlayer;
	public Ring PlayerRing;
	public int PlayerScore;
	public int PlayerRingsTillFinish;
	/// <summary>
	/// Coins placed minus coins collected; it grows as endless rings are filled and drives the
	/// collect-all lock on the final hole.
	/// </summary>
	public int PlayerUncollectedCoins;
	public int PlayerCollectedCoinsFinal;
	/// <summary>
	/// Seconds left in timed levels, never below 0; untimed levels keep 0.
	/// </summary>
	public float LevelTimer;

	/// <summary>
	/// Developer toggle: enemies are not reported to the player at all. The player's own god mode
	/// (after a recall or a shield) is checked by the player.
	/// </summary>
	public bool IsGodMode { get; set; }

	public event Action<bool> PlayerScoreChanged;
	public event Action<int> PlayerCoinsChanged;
	public event Action PlayerRingsTillFinishChanged;
	public event Action PlayerUncollectedCoinsChanged;
	public event Action LevelTimerChanged;
	public event Action TutorialCompleted;

	private bool IsDynamicTutorial => tutorialMode && TutorialManager.TutorialType == TutorialType.Dynamic;

	/// <summary>
	/// Looked up with FindObjectOfType on every use, not cached.
	/// </summary>
	private TutorialManager Tutorial => FindObjectOfType<TutorialManager>();

	private ServerConfig.GameSettingsDO Config => Singleton<ServerConfig>.Instance.Config.Game;

	#region Run setup
	public void PrepareGame(LevelSettings level, bool tutorial)
	{
		// ClearGame also nulls PlayerRing, so AddRing below treats each ring's relative index as
		// its absolute one.
		ClearGame();
		LevelSettings = level;
		tutorialMode = tutorial;
		level.ResetSettings();
		GameState = GameState.Prepared;
		IsGodMode = false;
		continueUsed = false;
		remoteKeyCollected = false;
		PlayerScore = 0;
		PlayerCollectedCoinsFinal = 0;
		PlayerUncollectedCoins = 0;
		// Timed levels start with their full time, which UpdateTimer counts down.
		LevelTimer = level.LimitedTime ? level.LevelTime : 0f;

		AbstractPlayer prefab = Singleton<ThemesPlayersManager>.Instance.GetCurrentPlayer(level);
		// Created before any ring, because AddRing hands its PlayerTrailHolder to each ring.
		Player = Instantiate(prefab, transform);
		Player.name = prefab.name;

		// Fixed levels get an empty ring on each side, so the final hole and the innermost ring
		// always have a neighbour.
		int first = level.FixedRings ? -1 : 0;
		// Fixed levels with RingsCount 10 build indexes -1 to 10, twelve rings with only 0 to 9
		// filled.
		int last = level.FixedRings ? level.RingsCount.Value : level.StartRing + VisibleRingsAfter;
		for (int i = first; i <= last; i++)
		{
			AddRing(i);
		}

		bool inward = level.LevelDirection == LevelDirectionMode.InsideRings;
		Player.InitPlayer();
		// First throws when no ring has IndexFromStart equal to StartRing; the player takes the
		// wall opposite the holes' wall, at angle 0.
		Player.Place(rings.First(r => r.IndexFromStart == level.StartRing), inward ? RingRadiusType.External : RingRadiusType.Internal, 0f);
		if (IsDynamicTutorial)
		{
			FakePlayer = Instantiate(FakePlayerPrefab, transform);
			// The ghost takes the opposite wall at the player's angle and stays hidden until the
			// tutorial shows it.
			FakePlayer.Place(PlayerRing, RingObjectUtils.GetOppositeRadius(Player.RingRadiusType), Player.AnglePosition);
			FakePlayer.SetVisible(false);
		}
		// Locks the final hole from the start when the level needs a key or every coin.
		UpdateFinalHoleLock();

		if (level.IsArcade)
		{
			Singleton<AnalyticsManager>.Instance.RegisterArcadeStarted();
		}
		else if (level.IsHell)
		{
			Singleton<AnalyticsManager>.Instance.RegisterHellStarted();
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.RegisterMissionStarted(level.MissionId);
		}
		Singleton<AdsController>.Instance.CacheFSAd(level.MissionId);
	}

	/// <summary>
	/// AbsoluteIndex counts up over the whole run while index is the level's ring number. Example:
	/// player on absolute 7, last ring absolute 11: the new ring is absolute 12 with relative index
	/// 5, which picks its scale.
	/// </summary>
	private void AddRing(int index)
	{
		Ring previous = rings.Count > 0 ? rings[rings.Count - 1] : null;
		int absoluteIndex = previous != null ? previous.AbsoluteIndex + 1 : 0;
		int relativeIndex = PlayerRing != null ? absoluteIndex - PlayerRing.AbsoluteIndex : absoluteIndex;
		Ring ring = Instantiate(RingPrefab, transform);
		ring.name = "Ring" + index;
		ring.Init(index, absoluteIndex, ThemeForRing(index), Player.PlayerTrailHolder, Ring.GetRingParameters(relativeIndex).Scale);
		// Linked before FillRing, so the new ring already has its neighbour when filled.
		if (previous != null)
		{
			previous.NextRing = ring;
			ring.PreviousRing = previous;
		}
		rings.Add(ring);
		FillRing(ring);
	}

	/// <summary>
	/// Mix mode switches theme every MixOneThemeRings rings and wraps round the list, with index -1
	/// counted as 0. Example: 3 rings per theme and 2 themes give ring 7 theme 7 / 3 % 2 = 0.
	/// </summary>
	private GameTheme ThemeForRing(int index)
	{
		if (LevelSettings.ThemeMode != LevelThemeMode.Mix)
		{
			return Singleton<ThemesPlayersManager>.Instance.GetCurrentTheme(LevelSettings);
		}
		List<GameTheme> themes = LevelSettings.MixThemesList;
		return themes[Mathf.Max(index, 0) / LevelSettings.MixOneThemeRings % themes.Count];
	}

	private void FillRing(Ring ring)
	{
		LevelSettings level = LevelSettings;
		int index = ring.IndexFromStart;
		// The padding rings of fixed levels stay empty.
		if (level.FixedRings && (index < 0 || index >= level.RingsCount.Value))
		{
			return;
		}
		// Holes sit on the internal wall in inward levels and on the external wall otherwise.
		RingRadiusType holeWall = level.LevelDirection == LevelDirectionMode.InsideRings ? RingRadiusType.Internal : RingRadiusType.External;
		if (level.FixedRings && index == level.FinalRingIndex)
		{
			finalHole = AddHole(ring, holeWall, GameSettings.FinalRingHolePosition, GameSettings.FinalRingHoleSize, true);
		}
		else
		{
			HolesSettings holes = level.GetHolesSettingsForRing(index);
			if (holes != null)
			{
				holes.ResetSettings();
				// Holes are spread evenly from a start angle: 3 holes from 100 degrees go at 100,
				// 220 and 340. The tutorial's first ring uses a fixed start.
				float start = tutorialMode && index == level.StartRing ? GameSettings.TutorialFirstRingHolePosition : Random.Range(0f, 360f);
				int count = holes.Count.Value;
				for (int i = 0; i < count; i++)
				{
					AddHole(ring, holeWall, start + 360f * i / count, holes.Size.Value, false);
				}
			}
		}
		// The start ring never gets enemies.
		if (index != level.StartRing)
		{
			AddEnemies(ring);
		}
		if (level.CoinsEnabled)
		{
			AddCoins(ring);
		}
		if (level.IsRemoteKey && index == level.RemoteKeyRingIndex)
		{
			Instantiate(RemoteKeyPrefab).Place(ring, RandomSide(), Random.Range(0f, 360f));
		}
	}

	private Hole AddHole(Ring ring, RingRadiusType wall, float angle, float size, bool isFinal)
	{
		Hole hole = Instantiate(HolePrefab);
		hole.InitHole(size, isFinal);
		hole.Place(ring, wall, angle);
		return hole;
	}

	private void AddEnemies(Ring ring)
	{
		LevelSettings level = LevelSettings;
		// Every enemy type's settings are reset once per ring, before Count and the enemy settings
		// are read below.
		foreach (EnemyType type in LevelSettings.AllEnemyTypes)
		{
			level.GetSettingsForEnemyType(type).ResetSettings();
		}
		List<EnemyType> enemies = new List<EnemyType>();
		if (level.EnemySchemesEnabled)
		{
			// The last scheme whose interval holds this ring wins; with none, the ring gets no
			// enemies.
			EnemiesRingScheme scheme = level.EnemySchemes.LastOrDefault(s => s.RingsInterval.InRange(ring.IndexFromStart));
			if (scheme != null)
			{
				enemies.AddRange(scheme.Enemies);
			}
		}
		else
		{
			foreach (EnemyType type in LevelSettings.AllEnemyTypes)
			{
				EnemySettings settings = level.GetSettingsForEnemyType(type);
				if (settings.RingsInterval.InRange(ring.IndexFromStart))
				{
					// Without schemes, each type adds Count copies when its interval holds this
					// ring.
					enemies.AddRange(Enumerable.Repeat(type, settings.Count.Value));
				}
			}
		}
		float start = Random.Range(0f, 360f);
		// Enemies are spread evenly from a random start: 4 enemies from 30 degrees go at 30, 120,
		// 210 and 300.
		for (int i = 0; i < enemies.Count; i++)
		{
			EnemyType type = enemies[i];
			// Placed before it is first enabled, so AnimatorFix reads the side it stands on.
			BaseEnemy prefab = GetEnemyPrefab(type);
			// An inactive prefab makes the clone start inactive; the prefab is reactivated right
			// after so it stays as it was.
			prefab.gameObject.SetActive(false);
			BaseEnemy enemy = Instantiate(prefab);
			prefab.gameObject.SetActive(true);
			enemy.InitEnemy(level.GetSettingsForEnemyType(type));
			// Two-sided saws take the Base radius, across the band; the others pick a wall at
			// random.
			enemy.Place(ring, type == EnemyType.TwoSidedSawPendulum ? RingRadiusType.Base : RandomSide(), start + 360f * i / enemies.Count);
			// Enabled only after Place, so it first runs already on its side.
			enemy.gameObject.SetActive(true);
		}
	}

	private BaseEnemy GetEnemyPrefab(EnemyType type)
	{
		switch (type)
		{
			case EnemyType.OneSidedSawPendulum:
				return OneSidedSawPendulumPrefab;
			case EnemyType.TwoSidedSawPendulum:
				return TwoSidedSawPendulumPrefab;
			case EnemyType.BallNormal:
				return BallNormalPrefab;
			default:
				// Any other type, OneSidedSawStatic included, uses the static saw prefab.
				return OneSidedSawStaticPrefab;
		}
	}

	private void AddCoins(Ring ring)
	{
		CoinsSettings coins = LevelSettings.GetCoinSettingsForRing(ring.IndexFromStart);
		if (coins == null)
		{
			return;
		}
		coins.ResetSettings();
		int count = coins.Count.Value;
		float start = Random.Range(0f, 360f);
		for (int i = 0; i < count; i++)
		{
			Instantiate(CoinPrefab).Place(ring, RandomSide(), start + 360f * i / count);
		}
		// Counted as placed, so in collect-all levels each coin on any filled ring keeps the final
		// hole locked.
		PlayerUncollectedCoins += count;
	}

	private static RingRadiusType RandomSide()
	{
		// Each wall has an even chance.
		return Random.value < 0.5f ? RingRadiusType.Internal : RingRadiusType.External;
	}

	/// <summary>
	/// Rings fly out of the first visible ring to their places, taking their colour from the background.
	/// </summary>
	public void StartGame(bool animate, Action callback)
	{
		startCallback = callback;
		if (!animate)
		{
			OnGameStarted();
			return;
		}
		// Every ring is set to start at the scale of relative index -1 in the background colour
		// and end at its own scale in its ring colour.
		float outerScale = Ring.GetRingParameters(-VisibleRingsBefore).Scale;
		foreach (Ring ring in rings)
		{
			float scale = ring.ActualScale;
			ring.SetScaleColor(outerScale, ring.Theme.BackColor, false);
			ring.SetScaleColor(scale, ring.Theme.RingColor, true);
		}
		// From 0, Update drives the fly-in and calls OnGameStarted once its stage reaches 1.
		startAnimationTime = 0f;
	}

	private void OnGameStarted()
	{
		GameState = GameState.Playing;
		Player.StartMoveAnimation();
		startCallback?.Invoke();
		if (IsDynamicTutorial)
		{
			Tutorial.StartTutorial();
		}
	}

	public Color GetStartBackColor()
	{
		return PlayerRing.Theme.BackColor;
	}
	#endregion

	#region Frame
	private void Update()
	{
		// Runs before the Playing check because the state is still Prepared during the fly-in.
		if (startAnimationTime >= 0f)
		{
			UpdateStartAnimation();
		}
		if (GameState != GameState.Playing)
		{
			return;
		}
		UpdateRingAnimation();
		foreach (Ring ring in rings)
		{
			ring.UpdateRing();
		}
		UpdateTimer();
		// After the timer, so a timeout in this frame stops the collision loop on its first check.
		CheckPlayerCollisions();
	}

	private void UpdateStartAnimation()
	{
		startAnimationTime += Time.deltaTime;
		float stage = AnimationStage(startAnimationTime, GameSettings.StartAnimationRingsAnimationTime, GameSettings.StartAnimationRingsFunction);
		foreach (Ring ring in rings)
		{
			ring.UpdateScaleColorAnimation(stage);
		}
		if (stage >= 1f)
		{
			startAnimationTime = -1f;
			OnGameStarted();
		}
	}

	private void UpdateRingAnimation()
	{
		if (ringAnimationTime < 0f)
		{
			return;
		}
		ringAnimationTime += Time.deltaTime;
		float stage = AnimationStage(ringAnimationTime, GameSettings.RingScaleAnimationTime, GameSettings.ScaleAnimationFunction);
		foreach (Ring ring in rings)
		{
			ring.UpdateScaleAnimation(stage);
		}
		if (stage >= 1f)
		{
			ringAnimationTime = -1f;
		}
	}

	private static float AnimationStage(float time, float duration, EasingFunction.Function function)
	{
		// Clamps to exactly 1 once duration is reached, whatever the easing returns; 0.15 s into
		// 0.3 s gives function(0.5).
		return time >= duration ? 1f : function(time / duration);
	}

	private void UpdateTimer()
	{
		if (!LevelSettings.LimitedTime)
		{
			return;
		}
		LevelTimer = Mathf.Max(LevelTimer - Time.deltaTime, 0f);
		LevelTimerChanged?.Invoke();
		if (LevelTimer <= 0f)
		{
			// LoseGame acts only while Playing, so a recalled player who still has 0 seconds loses
			// again on the next frame.
			LoseGame(LoseCause.TimeOut, true);
		}
	}

	private void CheckPlayerCollisions()
	{
		// A copy, so HandleCollision can change the ring's objects during the loop; the loop stops
		// once a collision ends Playing.
		foreach (RingObject obj in Player.ParentRing.GetRingObjects<RingObject>().ToList())
		{
			if (GameState != GameState.Playing)
			{
				return;
			}
			// The developer god mode skips only enemies; coins, holes and other objects still
			// collide.
			if (obj != Player && !(IsGodMode && obj is BaseEnemy) && Player.IsCollide(obj))
			{
				Player.HandleCollision(obj);
			}
		}
	}
	#endregion

	#region Player events
	public void PlayerJump(bool lastJump)
	{
		Player.Jump();
	}

	public void HandlePlayerRingChanged(bool forward)
	{
		// oldRing is null only on the first placement after PrepareGame, which places rings
		// without animation and skips every check below.
		Ring oldRing = PlayerRing;
		PlayerRing = Player.ParentRing;
		if (!LevelSettings.FixedRings)
		{
			UpdateEndlessRings();
		}
		PlaceRings(oldRing != null);
		Camera.main.backgroundColor = PlayerRing.Theme.BackColor;
		UpdateRingsTillFinish();
		if (oldRing == null)
		{
			return;
		}
		if (LevelSettings.HolesManualClose == HoleManualCloseMode.AfterPass && Player.LastUsedHole != null && Player.LastUsedHole.ParentRing == oldRing)
		{
			Player.LastUsedHole.Close();
		}
		if (IsDynamicTutorial)
		{
			Tutorial.OnPlayerRingChanged();
		}
		// For inward levels this equals forward; for outward levels it is its inverse.
		bool levelForward = forward == (LevelSettings.LevelDirection == LevelDirectionMode.InsideRings);
		// Leaving a ring in the level's direction with coins still on it loses when each ring's
		// coins are required.
		if (levelForward && LevelSettings.CheckCoinsOnEachRing && oldRing.GetRingObjects<Coin>().Any())
		{
			LoseGame(LoseCause.CoinsMissed, true);
		}
		else if (LevelSettings.FixedRings && PlayerRingsTillFinish == 0)
		{
			WinGame();
		}
	}

	private void UpdateEndlessRings()
	{
		// Appends until the last ring is five past the player's: player on index 10 gives rings up
		// to 15.
		while (rings[rings.Count - 1].IndexFromStart < PlayerRing.IndexFromStart + VisibleRingsAfter)
		{
			AddRing(rings[rings.Count - 1].IndexFromStart + 1);
		}
		// Drops front rings more than two absolute steps behind; the new front loses its
		// PreviousRing link.
		while (rings[0].AbsoluteIndex < PlayerRing.AbsoluteIndex - VisibleRingsBefore - 1)
		{
			Destroy(rings[0].gameObject);
			rings.RemoveAt(0);
			rings[0].PreviousRing = null;
		}
	}

	/// <summary>
	/// Every ring takes the size for its distance from the player's ring.
	/// </summary>
	private void PlaceRings(bool animate)
	{
		foreach (Ring ring in rings)
		{
			// Relative index 0 is the player's ring, negatives are behind and positives ahead.
			ring.SetScale(Ring.GetRingParameters(ring.AbsoluteIndex - PlayerRing.AbsoluteIndex).Scale, animate);
		}
		// With animation, UpdateRingAnimation eases the rings to these scales; without, -1 leaves
		// nothing running.
		ringAnimationTime = animate ? 0f : -1f;
	}

	private void UpdateRingsTillFinish()
	{
		if (!LevelSettings.FixedRings)
		{
			return;
		}
		int index = PlayerRing.IndexFromStart;
		int final = LevelSettings.FinalRingIndex;
		// Inward with final ring 9: player on 7 gives 3, on 9 gives 1, past it 0, the win
		// condition in HandlePlayerRingChanged.
		PlayerRingsTillFinish = Mathf.Max(LevelSettings.LevelDirection == LevelDirectionMode.InsideRings ? final - index + 1 : index - final + 1, 0);
		PlayerRingsTillFinishChanged?.Invoke();
	}

	public void IncreasePlayerScore()
	{
		PlayerScore++;
		// The stored record changes only in EndRun, so every point past the old record reports
		// true.
		bool newRecord = (LevelSettings.IsArcade && PlayerScore > PlayerData.ArcadeRecordScore) || (LevelSettings.IsHell && PlayerScore > PlayerData.HellRecordScore);
		PlayerScoreChanged?.Invoke(newRecord);
	}

	public void CollectCoin()
	{
		// Saved straight away, so coins are kept even when the run is lost.
		PlayerData.CoinsCount += 1;
		PlayerCollectedCoinsFinal++;
		PlayerCoinsChanged?.Invoke(1);
		PlayerUncollectedCoins--;
		PlayerUncollectedCoinsChanged?.Invoke();
		UpdateFinalHoleLock();
	}

	public void CollectRemoteKey()
	{
		remoteKeyCollected = true;
		UpdateFinalHoleLock();
	}

	private void UpdateFinalHoleLock()
	{
		if (finalHole != null)
		{
			// Locked while a key is still needed or any coin remains; the last coin or the key
			// reopens it.
			finalHole.Locked = (LevelSettings.IsRemoteKey && !remoteKeyCollected) || (LevelSettings.IsCollectAllCoins && PlayerUncollectedCoins > 0);
		}
	}
	#endregion

	#region Pause, tutorial
	public void PauseGameState()
	{
		// Only Playing pauses, so a lost or finished run stays as it is.
		if (GameState == GameState.Playing)
		{
			GameState = GameState.Paused;
		}
	}

	public void ResumeGameState()
	{
		if (GameState == GameState.Paused)
		{
			GameState = GameState.Playing;
		}
	}

	public void DestroyFakePlayer()
	{
		// Detached before it is destroyed, so the ring no longer lists it.
		FakePlayer.ParentRing.DetachFromRing(FakePlayer);
		Destroy(FakePlayer.gameObject);
		FakePlayer = null;
	}

	public void FinishTutorial()
	{
		PlayerData.TutorialCompleted = true;
		TutorialCompleted?.Invoke();
	}
	#endregion

	#region Run end
	public void LoseGame(LoseCause cause, bool animate)
	{
		// Ignored unless Playing, so a second cause in the same frame or after a win does nothing.
		if (GameState != GameState.Playing)
		{
			return;
		}
		GameState = GameState.Lost;
		loseCause = cause;
		if (animate)
		{
			Player.AnimateDeath(OfferContinue);
		}
		else
		{
			OfferContinue();
		}
	}

	private void OfferContinue()
	{
		if (continueUsed && !Config.ContinueGameUnlimited)
		{
			EndRun(false);
			return;
		}
		// The popup's answer decides between a recall and the end of the run.
		ViewManager.GetScreen<GameScreen>().ShowContinueGamePopup(secondChance =>
		{
			if (secondChance)
			{
				ContinueGame();
			}
			else
			{
				EndRun(false);
			}
		});
	}

	private void ContinueGame()
	{
		continueUsed = true;
		// The state stays Lost during the recall animation, so the timer and collisions wait until
		// it ends.
		Player.AnimateRecall(() =>
		{
			if (LevelSettings.LimitedTime)
			{
				LevelTimer += Config.SecondChanceAddedTime;
				LevelTimerChanged?.Invoke();
			}
			GameState = GameState.Playing;
		});
	}

	private void WinGame()
	{
		GameState = GameState.Finished;
		LeanTween.delayedCall(WinDelay, () => EndRun(true));
	}

	private void EndRun(bool won)
	{
		LevelSettings level = LevelSettings;
		int score = PlayerScore;
		// Read before ClearGame, which nulls PlayerRing.
		int ringIndex = PlayerRing.IndexFromStart;
		GameState = GameState.Finished;
		ClearGame();
		// Counts every mode and gates the fullscreen ad below.
		PlayerData.TotalPlaysCount++;
		if (level.IsMission)
		{
			if (won)
			{
				CompleteMission(level);
			}
			else
			{
				PlayerData.IncreaseMissionTries(level.MissionId);
				Singleton<AnalyticsManager>.Instance.RegisterMissionFail(level.MissionId, loseCause, ringIndex);
				ShowMainScreen(MainScreenShowMode.AfterMissionLose, level);
			}
			return;
		}

		bool hell = level.IsHell;
		bool record;
		if (hell)
		{
			record = score > PlayerData.HellRecordScore;
			if (record)
			{
				PlayerData.HellRecordScore = score;
			}
			PlayerData.HellPlaysCount++;
			Singleton<AnalyticsManager>.Instance.RegisterHellResult(score, PlayerCollectedCoinsFinal);
		}
		else
		{
			PlayerData.LastScore = score;
			record = score > PlayerData.ArcadeRecordScore;
			if (record)
			{
				PlayerData.ArcadeRecordScore = score;
			}
			PlayerData.ArcadePlaysCount++;
			Singleton<AnalyticsManager>.Instance.RegisterArcadeResult(score, PlayerCollectedCoinsFinal);
			if (PlayerData.ABArcadeTestState == ABArcadeTestState.Adaptive && score >= GameSettings.ABArcadeTestAdaptiveScore)
			{
				// In the adaptive group, each run reaching the set score raises the adaptive
				// stage.
				Singleton<LevelManager>.Instance.IncreaseAdaptiveStage();
			}
		}
		Singleton<PlayGamesController>.Instance.SaveScore(score, hell);

		MainScreenShowMode mode = record ? MainScreenShowMode.AfterArcadeRecord : MainScreenShowMode.AfterArcade;
		if (PlayerData.TotalPlaysCount >= Config.FSBlockCount && Singleton<AdsController>.Instance.IsTimeForNewFSAd)
		{
			// In this branch the main screen comes only through ShowFSAd's callback; the ad timer
			// resets only when ShowFSAd returns true.
			if (Singleton<AdsController>.Instance.ShowFSAd(level.MissionId, () => ShowMainScreen(mode, level)))
			{
				Singleton<AdsController>.Instance.ResetAdTimer();
			}
			return;
		}
		ShowMainScreen(mode, level);
	}

	private void CompleteMission(LevelSettings level)
	{
		// Stored tries plus this winning one, read before the mission is marked completed.
		int tries = PlayerData.GetMissionTries(level.MissionId) + 1;
		PlayerData.SetMissionCompleted(level.MissionId);
		// The reward is a player, else a theme, else the mission coin reward.
		if (level.RewardPlayer != null)
		{
			PlayerData.SetPlayerPurchased(level.RewardPlayer.PlayerId);
		}
		else if (level.RewardTheme != null)
		{
			PlayerData.SetThemePurchased(level.RewardTheme.ThemeId);
		}
		else
		{
			PlayerData.CoinsCount += Singleton<PricesManager>.Instance.MissionReward;
		}
		Singleton<AnalyticsManager>.Instance.RegisterMissionSuccess(level.MissionId, tries);
		ShowMainScreen(MainScreenShowMode.AfterMissionCompleted, level);
	}

	private static void ShowMainScreen(MainScreenShowMode mode, LevelSettings level)
	{
		ViewManager.GetScreen<MainScreen>().Show(mode, level);
	}

	/// <summary>
	/// Destroys the rings, and with them everything on them (player included).
	/// </summary>
	private void ClearGame()
	{
		foreach (Ring ring in rings)
		{
			Destroy(ring.gameObject);
		}
		rings.Clear();
		Player = null;
		FakePlayer = null;
		// Nulling PlayerRing makes the next first placement count as oldRing null in
		// HandlePlayerRingChanged.
		PlayerRing = null;
		finalHole = null;
		// Stops both animations, so Update drives none of them until StartGame or a ring change
		// sets them again.
		startAnimationTime = -1f;
		ringAnimationTime = -1f;
	}
	#endregion
}
