/// <summary>
/// Reach Target points in one run; progress is the best run so far.
/// </summary>
public class ScoreTask : AbstractTask
{
	private int runScore;

	public override void ResetRun()
	{
		runScore = 0;
	}

	public override void OnScoreChanged()
	{
		runScore++;
		if (runScore > Progress)
			Progress = runScore;
	}
}
