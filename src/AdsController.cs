/*
 * Fronts ad display for the game: Init builds one AppodealController and registers it as the
 * preferred banner, full-screen and video provider, and the public methods forward to that
 * provider. Full-screen and video calls fall back to other registered providers. Every new ad is
 * gated by AdsEnabled, which combines the player flag, the build config and the diamond
 * subscription flag from ShopManager. Full-screen pacing compares PlayerData.AdLastTime, set by
 * ResetAdTimer, against an interval that is picked once from server config. Init must run before
 * the show methods, or they find no provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AdsController : Singleton<AdsController>, IBannerAdsPovider, IFSAdsProvider, IVideoAdsProvider
{
    /// <summary>
    /// True only when the player flag (cleared by the RemoveAds purchase in ShopManager) is set,
    /// the build config allows ads and the diamond subscription is not active.
    /// </summary>
    public bool AdsEnabled
    {
        get { return PlayerData.AdsEnabled && BuildConfigurator.Instance.Ads.AdsEnabled && !Singleton<ShopManager>.Instance.IsSubscriptionDiamondActive; }
    }

    /// <summary>
    /// Preferred providers are tried first; the Prepare methods set them, and they stay null until
    /// Init runs.
    /// </summary>
    private IBannerAdsPovider preferedBannerAdProvider;
    private IFSAdsProvider preferedFSAdProvider;
    private IVideoAdsProvider preferedVideoAdProvider;

    private AppodealController appodealController;
    public AppodealController AppodealController { get { return appodealController; } }

    /// <summary>
    /// Seconds used when the server config gives no FSAdDelay array.
    /// </summary>
    private int DefaultAdInterval = 60;

    /// <summary>
    /// All registered providers per ad kind, including the preferred one, which the fallback loops
    /// skip by reference.
    /// </summary>
    private List<IBannerAdsPovider> bannerAdProviders = new List<IBannerAdsPovider>();
    private List<IFSAdsProvider> fsAdProviders = new List<IFSAdsProvider>();
    private List<IVideoAdsProvider> videoAdProviders = new List<IVideoAdsProvider>();

    /// <summary>
    /// Example: with an interval of 60, a last ad 59.5 s ago gives false and one 60 s ago gives
    /// true.
    /// </summary>
    public bool IsTimeForNewFSAd { get { return (DateTime.Now - PlayerData.AdLastTime).TotalSeconds >= CurrentAdInterval; } }

    /// <summary>
    /// -1 marks the value as not yet computed; it is then kept for the life of this object, so a
    /// change of day or of server config is not seen by the same instance.
    /// </summary>
    private int currentAdInterval = -1;
    private int CurrentAdInterval
    {
        get
        {
            if (currentAdInterval == -1)
            {
                if (Singleton<ServerConfig>.Instance.Config.Game.FSAdDelay == null ||
                    Singleton<ServerConfig>.Instance.Config.Game.FSAdDelay.Length == 0)
                {
                    currentAdInterval = DefaultAdInterval;
                }
                else
                {
                    // FSAdDelay is indexed by days since first launch and clamped at both ends:
                    // with [30, 45, 60], day 0 gives 30, day 1 gives 45, day 7 gives 60 and a
                    // negative day gives 30.
                    var index = PlayerData.DaysFromFirstLaunch;
                    if (index < 0)
                    {
                        currentAdInterval = Singleton<ServerConfig>.Instance.Config.Game.FSAdDelay.First();
                    }
                    else if (index >= Singleton<ServerConfig>.Instance.Config.Game.FSAdDelay.Length)
                    {
                        currentAdInterval = Singleton<ServerConfig>.Instance.Config.Game.FSAdDelay.Last();
                    }
                    else
                    {
                        currentAdInterval = Singleton<ServerConfig>.Instance.Config.Game.FSAdDelay[index];
                    }
                }
            }

            return currentAdInterval;
        }
    }

    /// <summary>
    /// Starts a new pacing window; IsTimeForNewFSAd stays false for CurrentAdInterval seconds after
    /// this.
    /// </summary>
    public void ResetAdTimer()
    {
        PlayerData.AdLastTime = DateTime.Now;
    }

    public void Init()
    {
        PrepareAdProviders();
    }

    /// <summary>
    /// Resumes the ad SDK whenever the app regains focus; losing focus does nothing here.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            AppodealAds.Unity.Api.Appodeal.onResume();
        }
    }

    private void PrepareAdProviders()
    {
        // The single controller serves all three ad kinds, so each list holds just this entry and
        // the fallback loops find nothing else to try.
        appodealController = new AppodealController();

        PrepareBannerAdProviders();
        PrepareFSAdProviders();
        PrepareVideoAdProviders();
    }

    private void PrepareBannerAdProviders()
    {
        bannerAdProviders.Add(appodealController);

        preferedBannerAdProvider = appodealController;
    }

    private void PrepareFSAdProviders()
    {
        fsAdProviders.Add(appodealController);

        preferedFSAdProvider = appodealController;
    }

    private void PrepareVideoAdProviders()
    {
        videoAdProviders.Add(appodealController);

        preferedVideoAdProvider = appodealController;
    }

    public void ShowBannerAd()
    {
        if (AdsEnabled && preferedBannerAdProvider != null)
        {
            preferedBannerAdProvider.ShowBannerAd();
        }
    }

    /// <summary>
    /// Unlike ShowBannerAd, hiding and stopping skip the AdsEnabled check, so a banner can still be
    /// removed after ads are switched off.
    /// </summary>
    public void HideBannerAd()
    {
        if (preferedBannerAdProvider != null)
        {
            preferedBannerAdProvider.HideBannerAd();
        }
    }

    public void StopBannerAd()
    {
        if (preferedBannerAdProvider != null)
        {
            preferedBannerAdProvider.StopBannerAd();
        }
    }

    /// <summary>
    /// Asks the preferred provider first, then every other registered one.
    /// </summary>
    public void CacheFSAd(string levelTitle)
    {
        if (!AdsEnabled)
            return;

        if (preferedFSAdProvider != null)
        {
            preferedFSAdProvider.CacheFSAd(levelTitle);
        }
        foreach (var fsAdsProvider in fsAdProviders)
        {
            if (fsAdsProvider == preferedFSAdProvider)
                continue;
            fsAdsProvider.CacheFSAd(levelTitle);
        }
    }

    /// <summary>
    /// Returns true only when some provider reports it is showing an ad, and that provider then
    /// owns the callback; on every false return the callback is run here at once so the caller's
    /// flow continues.
    /// </summary>
    public bool ShowFSAd(string levelTitle, Action callback)
    {
        if (!AdsEnabled)
        {
            if (callback != null)
                callback();

            return false;
        }

        // In the editor no full-screen ad is shown and the callback fires at once.
        if (Application.isEditor)
        {
            if (callback != null) callback();
            return false;
        }

        if (preferedFSAdProvider != null)
        {
            if (preferedFSAdProvider.ShowFSAd(levelTitle, callback))
            {
                return true;
            }
        }

        foreach (var fsAdsProvider in fsAdProviders)
        {
            if (fsAdsProvider == preferedFSAdProvider)
                continue;

            if (fsAdsProvider.ShowFSAd(levelTitle, callback))
            {
                return true;
            }
        }

        if (callback != null)
            callback();

        return false;
    }

    /// <summary>
    /// The callback receives (loaded, success). If the preferred provider reports not loaded, only
    /// the first other registered provider is tried and its result is passed through; with none,
    /// the caller gets (false, false).
    /// </summary>
    public void ShowVideoAd(Action<bool, bool> callback)
    {
        if (preferedVideoAdProvider != null)
        {
            preferedVideoAdProvider.ShowVideoAd((loaded, success) =>
            {
                if (loaded)
                {
                    if (callback != null) callback(true, success);
                    return;
                }

                foreach (var videoAdProvider in videoAdProviders)
                {
                    if (videoAdProvider == preferedVideoAdProvider)
                        continue;

                    videoAdProvider.ShowVideoAd((fallbackLoaded, fallbackSuccess) =>
                    {
                        if (callback != null) callback(fallbackLoaded, fallbackSuccess);
                    });
                    return;
                }

                if (callback != null) callback(false, false);

            });
        }
        else
        {
            // Reached when Init has not run.
            if (callback != null) callback(false, false);
        }
    }
}
