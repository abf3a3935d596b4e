/// <summary>
/// Option sets that level settings choose from: info panels, theme, player and direction modes,
/// hole behaviours, enemy contact, speed growth, goals, final-hole rule and enemy kinds.
/// </summary>
public enum LevelInfoPanel
{
	PlayerScores,
	RingsTillFinish,
	UncollectedCoins,
	LevelTimer
}

public enum LevelThemeMode
{
	Default,
	Special,
	Mix
}

public enum LevelPlayerMode
{
	Default,
	Special
}

public enum LevelDirectionMode
{
	InsideRings,
	OutsideRings
}

/// <summary>
/// Hole picks CommonHoles or FinalHole by whether it is final; All covers both kinds.
/// </summary>
public enum HoleAutoChangeStateMode
{
	None,
	CommonHoles,
	FinalHole,
	All
}

public enum HoleAutoChangeStateInitialState
{
	Opened,
	Closed
}

public enum HoleManualOpenMode
{
	None,
	CommonHoles,
	FinalHole,
	All
}

public enum HoleManualCloseMode
{
	None,
	AfterPass
}

public enum PlayerCollideEnemyMode
{
	Lose,
	Slowing
}

public enum MoveableSpeedType
{
	Constant,
	IncreaseByRing
}

public enum LevelSpecialGoal
{
	None,
	CollectAllCoins
}

public enum FinalHoleRule
{
	None,
	RemoteKey
}

public enum EnemyType
{
	OneSidedSawStatic,
	OneSidedSawPendulum,
	TwoSidedSawPendulum,
	BallNormal
}
