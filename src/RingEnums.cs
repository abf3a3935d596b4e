/// <summary>
/// Enums for wall side, moving direction (signed so it can multiply a delta), moving type and game
/// state.
/// </summary>
public enum RingRadiusType
{
	Base,
	Internal,
	External
}

public enum RingMovingDirection
{
	ClockWise = 1,
	CounterClockWise = -1
}

public enum RingMovingType
{
	Normal,
	Pendulum,
	Static
}

public enum GameState
{
	None,
	Prepared,
	Playing,
	Paused,
	Lost,
	Finished
}
