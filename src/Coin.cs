/// <summary>
/// A ring item that, when activated, credits one coin through the game manager.
/// </summary>
public class Coin : RingItem
{
	protected override void OnActivated()
	{
		Singleton<GameManager>.Instance.CollectCoin();
	}
}
