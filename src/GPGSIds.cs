/// <summary>
/// Play Games resource ids.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard = "YOUR_LEADERBOARD_ID";
	public const string leaderboard_hell = "YOUR_HELL_LEADERBOARD_ID";
}
