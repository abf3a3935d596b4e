using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays runs for tests with the example's commands: starts a mode, steps frames and taps when the
/// player can go through a hole of its ring (after picking up the ring's coins and key if asked).
/// </summary>
public static class RunPlayer
{
	public static GameManager Game => GameManager.Instance;

	public static AbstractPlayer Player => GameManager.Instance.Player;

	public static bool Playing => GameManager.Instance.GameState == GameState.Playing;

	public static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (var command in commands)
			Host.Execute(command, output);
		return output.ToString();
	}

	/// <summary>A first launch past the privacy policy popup, on the main screen.</summary>
	public static TestGame OnMainScreen(params string[] buildFlags)
	{
		var game = new TestGame(buildFlags);
		Do("wait 1", "click PrivacyPolicyPopup.OnCloseClicked", "wait 1");
		return game;
	}

	/// <summary>Clicks a main screen mode button (tutorial seen) and waits until the run plays.</summary>
	public static void Start(string mainScreenButton, bool godMode = false)
	{
		PlayerData.TutorialCompleted = true;
		Do("click MainScreen." + mainScreenButton);
		WaitPlaying(godMode);
	}

	/// <summary>Missions grid -> mission start popup -> play.</summary>
	public static void StartMission(int number, bool godMode = false)
	{
		PlayerData.MissionsUnlocked = true;
		Do("click MainScreen.OnSmallMissionsClicked", "wait 0.5", "click MissionItem#" + number + ".OnClick", "wait 0.5",
			"click MissionStartPopup.OnPlayClicked");
		WaitPlaying(godMode);
	}

	public static void WaitPlaying(bool godMode = false)
	{
		Play(3f, () => Playing && !ScreenLock.Instance.IsActive, jump: false);
		if (godMode)
			Do("click GameScreen.GodModeClicked");
	}

	/// <summary>Plays through holes up to that score, then meets an enemy; the continue is declined.</summary>
	public static string Lose(int score = 0)
	{
		if (!Play(score * 10f, () => Game.PlayerScore >= score))
			throw new TimeoutException("score " + score + " not reached");
		Die();
		return Decline();
	}

	/// <summary>Frames until the player meets a saw put just ahead of it on its wall.</summary>
	public static void Die()
	{
		if (Game.IsGodMode)
			Do("click GameScreen.GodModeClicked");
		Play(2f, () => Player.RingRadiusType != RingRadiusType.Base, jump: false);
		SawAhead();
		Play(2f, () => !Playing, jump: false);
	}

	/// <summary>A static saw on the player's wall just ahead of it.</summary>
	public static void SawAhead()
	{
		PlaceEnemy(EnemyType.OneSidedSawStatic, Player.RingRadiusType, Player.AnglePosition + 3f * (int)Player.RingMovingDirection);
	}

	/// <summary>Continue popup declined once its background can close it.</summary>
	public static string Decline()
	{
		return Do("wait 2", "click ContinueGamePopup.OnCloseClicked", "wait 2", "dump");
	}

	/// <summary>
	/// Steps frames for up to `seconds` until `until` holds, tapping through holes when `jump`;
	/// returns whether `until` was reached.
	/// </summary>
	public static bool Play(float seconds, Func<bool> until, bool jump = true, bool collectItems = false)
	{
		for (var frames = Mathf.RoundToInt(seconds * 60f); frames > 0; frames--)
		{
			if (until())
				return true;
			Do(jump && ShouldTap(collectItems) ? "tap" : "wait 0.017");
		}
		return until();
	}

	private static bool ShouldTap(bool collectItems)
	{
		var player = Player;
		if (!Playing || player == null || player.RingRadiusType == RingRadiusType.Base)
			return false;
		var holeWall = GameManager.LevelSettings.LevelDirection == LevelDirectionMode.InsideRings ? RingRadiusType.Internal : RingRadiusType.External;
		var target = RingObjectUtils.GetOppositeRadius(player.RingRadiusType);
		var throughHole = OverHole(player, target);
		var items = player.ParentRing.GetRingObjects<RingItem>().ToList();
		if (collectItems && items.Count > 0)
			return !throughHole && items.All(i => i.RingRadiusType != player.RingRadiusType);
		return throughHole || target != holeWall;
	}

	/// <summary>Whether a jump in the next frame lands inside an open hole of that wall.</summary>
	private static bool OverHole(AbstractPlayer player, RingRadiusType wall)
	{
		var step = player.Speed * (player.RingRadiusType == RingRadiusType.External ? 2f : 1f) / 60f;
		var landing = player.AnglePosition + (step + 1f) * (int)player.RingMovingDirection;
		return player.ParentRing.GetRingObjects<Hole>().Any(h => h.RingRadiusType == wall
			&& RingObjectUtils.AngleDistance(h.AnglePosition, landing) <= h.ActualAngleSize / 2f - player.ActualAngleSize / 4f - 1f);
	}

	/// <summary>The final hole, on the ring the level's direction leads to last.</summary>
	public static Hole FinalHole()
	{
		var ring = Game.PlayerRing;
		var level = GameManager.LevelSettings;
		while (ring.IndexFromStart != level.FinalRingIndex)
			ring = level.LevelDirection == LevelDirectionMode.InsideRings ? ring.NextRing : ring.PreviousRing;
		return ring.GetRingObjects<Hole>().Single(h => h.IsFinal);
	}

	/// <summary>An enemy from the GameManager's prefabs put on the player's ring.</summary>
	public static BaseEnemy PlaceEnemy(EnemyType type, RingRadiusType side, float angle)
	{
		var enemy = UnityEngine.Object.Instantiate((BaseEnemy)SceneTools.Get(Game, type + "Prefab"));
		enemy.InitEnemy(new EnemySettings());
		enemy.Place(Player.ParentRing, side, angle);
		return enemy;
	}
}
