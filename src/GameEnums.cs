/// <summary>
/// AudioManager indexes its clips by these values, so the order is the clips' order.
/// </summary>
public enum SoundType
{
	ButtonClick,
	Buy,
	RecordPopup,
	CommonJump,
	CommonHole,
	CommonLose,
	CommonRecall,
	CommonCoin
}

public enum MainScreenShowMode
{
	Initial,
	AfterArcade,
	AfterArcadeRecord,
	AfterMissionLose,
	AfterMissionCompleted
}

public enum GameMode
{
	Arcade,
	Hell,
	Mission
}

public enum ABArcadeTestState
{
	Easy,
	Hard,
	Adaptive
}

public enum TaskState
{
	NotStarted = 0,
	Active,
	Completed
}

public enum LoseCause
{
	EnemyCollide,
	TimeOut,
	CoinsMissed
}

public enum PlayerSpecialAbility
{
	None,
	ShieldX1,
	ShieldX2,
	ShieldX3,
	CoinsMiss
}
