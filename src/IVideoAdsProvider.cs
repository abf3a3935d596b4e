using System;

/// <summary>
/// The callback gets (loaded, finished).
/// </summary>
public interface IVideoAdsProvider
{
	void ShowVideoAd(Action<bool, bool> callback);
}
