/*
 * Each test opens a game with OnMainScreen (optionally with named flags) inside a using, starts a
 * run with Start or StartMission, and moves it forward with Do commands (wait, tap, pause, click,
 * dump) or Play, which runs until a condition holds or the time given runs out. Assertions then
 * read the live Player and Game objects and the text that dump returns. Several tests pause the
 * run or move the player by hand so that enemies and holes sit at known angles from the player.
 * The tests cover which enemies collide, how jumps pass through holes, how holes open and close in
 * missions 4 to 6, speed, shields, developer-only god mode and pausing.
 */
using System.Linq;
using Xunit;
using static RunPlayer;

public class GameRulesTests
{
	[Fact]
	public void CollisionNeedsOverlapAndASharedSide()
	{
		// Pausing first keeps the player at one angle, so every enemy below is placed against that
		// angle. The run starts on External, as the pause test also expects.
		using var game = OnMainScreen();
		Start("OnMainArcadeClicked");
		Do("pause");
		var angle = Player.AnglePosition;
		var sameWall = PlaceEnemy(EnemyType.OneSidedSawStatic, RingRadiusType.External, angle);
		var otherWall = PlaceEnemy(EnemyType.OneSidedSawStatic, RingRadiusType.Internal, angle);
		var apart = PlaceEnemy(EnemyType.OneSidedSawStatic, RingRadiusType.External, angle + 15f);
		var twoSided = PlaceEnemy(EnemyType.TwoSidedSawPendulum, RingRadiusType.Base, angle);
		var ball = PlaceEnemy(EnemyType.BallNormal, RingRadiusType.Internal, angle);
		// A one-sided saw is expected to hit only on the wall the player is on, and only at the
		// same angle, since 15 degrees away is a miss. The two-sided saw on Base and the ball on
		// Internal hit from External too.
		Assert.True(Player.IsCollide(sameWall));
		Assert.False(Player.IsCollide(otherWall));
		Assert.False(Player.IsCollide(apart));
		Assert.True(Player.IsCollide(twoSided));
		Assert.True(Player.IsCollide(ball));

		// On Base the External saw no longer hits, while the two-sided saw and the ball still do,
		// so those two are expected to hit from any radius.
		Player.SetRingRadius(RingRadiusType.Base);
		Assert.False(Player.IsCollide(sameWall));
		Assert.True(Player.IsCollide(twoSided));
		Assert.True(Player.IsCollide(ball));
	}

	[Fact]
	public void JumpGoesThroughAHoleOnlyOnTheWallItJumpsTo()
	{
		using var game = OnMainScreen();
		Start("OnMainArcadeClicked");
		var ring = Game.PlayerRing;
		var hole = ring.GetInternalHoles().First();

		// Half a turn away from the internal hole, a jump is a plain move to the Internal wall:
		// same ring, score 0.
		Player.SetPosition(hole.AnglePosition + 180f);
		Do("tap", "wait 0.2");
		Assert.Equal((ring, RingRadiusType.Internal, 0), (Game.PlayerRing, Player.RingRadiusType, Game.PlayerScore));

		// Jumping back to External and then sitting on a new 40 degree hole in the External wall:
		// the next jump goes to Internal, so this hole is expected to let nothing through.
		Do("tap", "wait 0.2");
		var outer = UnityEngine.Object.Instantiate((Hole)SceneTools.Get(Game, "HolePrefab"));
		outer.InitHole(40f, false);
		outer.Place(ring, RingRadiusType.External, Player.AnglePosition + 20f);
		Player.SetPosition(outer.AnglePosition);
		Do("tap", "wait 0.2");
		Assert.Equal((ring, RingRadiusType.Internal), (Game.PlayerRing, Player.RingRadiusType));

		// Back on External, a jump made at the internal hole's angle lands where that hole is. It
		// moves the player to the next ring, scores 1 and reverses the moving direction.
		Do("tap", "wait 0.2");
		var direction = Player.RingMovingDirection;
		Player.SetPosition(hole.AnglePosition);
		Do("tap", "wait 0.2");
		Assert.Equal((ring.NextRing, 1), (Game.PlayerRing, Game.PlayerScore));
		Assert.NotEqual(direction, Player.RingMovingDirection);
	}

	[Fact]
	public void HolesChangeStateByTheLevelsModes()
	{
		using var game = OnMainScreen("DeveloperBuild");

		// Mission6: every hole alternates; common holes start open, the final one closed.
		StartMission(6, godMode: true);
		var hole = Game.PlayerRing.GetInternalHoles().First();
		var final = FinalHole();
		Assert.True(hole.ActualAngleSize > 0f);
		Assert.Equal(0f, final.ActualAngleSize);
		// 360 steps of 0.017 s is about 6 s. Each hole is expected to be seen at least once in the
		// state it did not start in.
		var sizes = Enumerable.Range(0, 360).Select(_ => { Do("wait 0.017"); return (hole.ActualAngleSize, final.ActualAngleSize); }).ToList();
		Assert.Contains(sizes, s => s.Item1 == 0f);
		Assert.Contains(sizes, s => s.Item2 > 0f);
		Lose();

		// Mission5: holes open once the player has been on their ring for the delay; a jump onto a
		// closed one is a plain jump.
		Do("back", "wait 1");
		StartMission(5, godMode: true);
		var ring = Game.PlayerRing;
		var own = ring.GetExternalHoles().First();
		// The hole on the previous ring is the control: the player never stands on that ring, so
		// it is expected to stay closed.
		var next = ring.PreviousRing.GetExternalHoles().First();
		Assert.Equal(0f, own.ActualAngleSize);
		// Casting the direction gives its sign, so the player is put 3 degrees from the closed
		// hole on that side. The jump onto External must then be a plain jump with score 0.
		Player.SetPosition(own.AnglePosition + 3f * (int)Player.RingMovingDirection);
		Do("tap", "wait 0.2");
		Assert.Equal((ring, RingRadiusType.External, 0), (Game.PlayerRing, Player.RingRadiusType, Game.PlayerScore));
		Do("wait 1.3");
		Assert.True(own.ActualAngleSize > 30f);
		Assert.Equal(0f, next.ActualAngleSize);
		Lose();

		// Mission4: a hole the player went through closes.
		Do("back", "wait 1");
		StartMission(4, godMode: true);
		var used = Game.PlayerRing.GetInternalHoles().First();
		// Reaching ring index 1 means the player went through the first internal hole. That hole
		// is still open just after and is expected shut 0.5 s later.
		Assert.True(Play(10f, () => Game.PlayerRing.IndexFromStart == 1));
		Assert.True(used.ActualAngleSize > 0f);
		Do("wait 0.5");
		Assert.Equal(0f, used.ActualAngleSize);
	}

	[Fact]
	public void SpeedGrowsPerRingAndSlowingModeResetsItOnAHit()
	{
		using var game = OnMainScreen();
		// The collide mode must be set before Start for the run to use it.
		LevelManager.Instance.Arcade.PlayerCollideEnemyMode = PlayerCollideEnemyMode.Slowing;
		Start("OnMainArcadeClicked");
		Assert.Equal(80f, Player.Speed);
		Assert.True(Play(20f, () => Game.PlayerScore == 2));
		Do("wait 0.1");
		// 80 at the start and 83 once two rings are passed.
		Assert.Equal(83f, Player.Speed);

		// In Slowing mode a saw hit does not end the run; it only drops the speed back to the
		// starting 80.
		SawAhead();
		Do("wait 0.1");
		Assert.True(Playing);
		Assert.Equal(80f, Player.Speed);
	}

	[Fact]
	public void ShieldAbsorbsOneHit()
	{
		using var game = OnMainScreen();
		StartMission(6);
		Assert.IsType<CommonPlayerWithShield>(Player);
		SawAhead();
		Do("wait 0.2");
		Assert.True(Playing);
		// The shield's absorbed hit leaves the player in god mode for a while. With jumps off, a
		// later hit within 5 s is expected to end the run and offer a continue.
		Assert.True(Player.IsGodMode);
		Assert.True(Play(5f, () => !Playing, jump: false));
		Assert.Contains("popup ContinueGamePopup", Do("wait 1", "dump"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void GodModeAndAddedCoinsOnlyInADeveloperBuild(bool developer)
	{
		using var game = developer ? OnMainScreen("DeveloperBuild") : OnMainScreen();
		// The developer coins button adds 500 only in a developer build and nothing otherwise.
		Assert.Contains("CoinsText: " + (developer ? 500 : 0), Do("click MainScreen.DeveloperAddCoins", "dump"));
		Start("OnMainArcadeClicked");
		Do("click GameScreen.GodModeClicked");
		Assert.Equal(developer, Game.IsGodMode);
		SawAhead();
		Do("wait 0.5");
		// Without the developer flag, the god mode click has no effect: the saw ends the run, and
		// dump shows no god mode mark.
		Assert.Equal(developer, Playing);
		Assert.Equal(developer, Do("dump").Contains("(god mode)"));
	}

	[Fact]
	public void PauseDuringARunShowsTheOverlayUntilResumed()
	{
		using var game = OnMainScreen();
		Start("OnMainArcadeClicked");
		// Do's output says dropped when a click has no target, as here before any pause overlay
		// exists.
		Assert.Contains("dropped", Do("click GameScreen.ResumeFromPause"));
		Do("pause", "resume");
		var angle = Player.AnglePosition;
		// The resume command alone does not restart the run. The game stays Paused, and neither a
		// second nor a tap moves or flips the player.
		Assert.Equal(GameState.Paused, Game.GameState);
		Do("wait 1", "tap");
		Assert.Equal(angle, Player.AnglePosition);
		Assert.Equal(RingRadiusType.External, Player.RingRadiusType);

		// Only the overlay's resume button restarts the run, after which the angle changes again.
		Assert.DoesNotContain("dropped", Do("click GameScreen.ResumeFromPause"));
		Assert.True(Playing);
		Do("wait 0.5");
		Assert.NotEqual(angle, Player.AnglePosition);
	}
}
