/// <summary>
/// Credits the configured daily subscription coins, marks today's subscription reward as given and
/// shows that coin amount as the reward.
/// </summary>
public class SubscriptionRewardPopup : BaseRewardPopup
{
	public void Show()
	{
		base.Show();

		PlayerData.CoinsCount += Singleton<ServerConfig>.Instance.Config.Game.SubscriptionDailyCoins;
		Singleton<ShopManager>.Instance.IsSubscriptionRewardGivenForCurrentDay = true;
		
		FillReward(null, null, null, Singleton<ServerConfig>.Instance.Config.Game.SubscriptionDailyCoins);
	}
}
