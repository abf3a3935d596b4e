/// <summary>
/// Contract for showing, hiding and stopping a banner advert.
/// </summary>
public interface IBannerAdsPovider
{
	void ShowBannerAd();
	void HideBannerAd();
	void StopBannerAd();
}
