/// <summary>
/// Collect Target coins over any number of runs.
/// </summary>
public class CoinsTask : AbstractTask
{
	public override void OnCoinsAdded(int coins)
	{
		Progress += coins;
	}
}
