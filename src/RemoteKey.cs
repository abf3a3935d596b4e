/// <summary>
/// Picking it up unlocks the final hole of a level with the RemoteKey rule.
/// </summary>
public class RemoteKey : RingItem
{
	protected override void OnActivated()
	{
		Singleton<GameManager>.Instance.CollectRemoteKey();
	}
}
