/*
 * Contract to preload and show a full-screen advert by level title.
 */
using System;

public interface IFSAdsProvider
{
	void CacheFSAd(string levelTitle);
	bool ShowFSAd(string levelTitle, Action callback);
}
