/*
 * Wraps the Appodeal SDK as a banner, interstitial and rewarded-video provider. The constructor
 * configures and initializes the SDK and registers this object as its interstitial and
 * rewarded-video listener. Show calls store the caller's callback in a field, and the SDK's closed
 * events later deliver it through a short LeanTween delay. Only one callback of each kind is held,
 * so a new show call replaces a pending one.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

public class AppodealController : IBannerAdsPovider, IFSAdsProvider, IVideoAdsProvider, IInterstitialAdListener, IRewardedVideoAdListener, IPermissionGrantedListener
{
    private Action<bool, bool> externalVideoCallback;
    private Action externalFSCallback;

    public AppodealController()
    {
        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();

        Appodeal.setLogLevel(Appodeal.LogLevel.Debug);

        // Interstitials, bottom banners and rewarded videos are cached automatically, so the show
        // methods only check isLoaded and never request a load.
        Appodeal.setAutoCache(Appodeal.INTERSTITIAL | Appodeal.BANNER_BOTTOM | Appodeal.REWARDED_VIDEO, true);

        Appodeal.initialize(BuildConfigurator.Instance.Ads.AppodealKey, Appodeal.INTERSTITIAL | Appodeal.BANNER_BOTTOM | Appodeal.REWARDED_VIDEO);

        // Only interstitial and rewarded-video events are received; banner events are not handled.
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.setTabletBanners(true);
    }

    public void ShowBannerAd()
    {
        Appodeal.show(Appodeal.BANNER_BOTTOM, "NoTargeting");
    }

    public void HideBannerAd()
    {
        Appodeal.hide(Appodeal.BANNER_BOTTOM);
    }

    /// <summary>
    /// Stopping makes the same SDK hide call as HideBannerAd.
    /// </summary>
    public void StopBannerAd()
    {
        Appodeal.hide(Appodeal.BANNER_BOTTOM);
    }

    public void CacheFSAd(string levelTitle)
    {
    }

    /// <summary>
    /// The callback is stored before the load check, so it is kept even when false is returned and
    /// runs on the next interstitial close unless a later call replaces it.
    /// </summary>
    public bool ShowFSAd(string levelTitle, Action callback)
    {
        externalFSCallback = callback;
        if (!Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            return false;
        Appodeal.show(Appodeal.INTERSTITIAL, "NoTargeting");
        return true;
    }

    public void onInterstitialLoaded(bool isPrecache)
    {
	    
    }

    public void onInterstitialFailedToLoad()
    {
	    
    }

    public void onInterstitialShown()
    {
	    
    }

    public void onInterstitialClosed()
    {
        CallExternalFSCallback();
    }

    public void onInterstitialClicked()
    {
	    
    }

    public void onInterstitialExpired()
    {
	    
    }

    /// <summary>
    /// When no video is loaded the callback still runs, with (false, false), through the same
    /// delayed path as a closed video.
    /// </summary>
    public void ShowVideoAd(Action<bool, bool> callback)
    {
        externalVideoCallback = callback;

        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO, "NoTargeting");
        }
        else
        {
            CallExternalVideoCallback(false, false);
        }
    }

    public void onRewardedVideoFailedToLoad()
    {
	    
    }

    public void onRewardedVideoShown()
    {
	    
    }

    /// <summary>
    /// A closed video always reports loaded as true, and success only when the SDK says it
    /// finished; a video closed early gives (true, false).
    /// </summary>
    public void onRewardedVideoClosed(bool finished)
    {
        if (finished)
        {
            CallExternalVideoCallback(true, true);
        }
        else
        {
            CallExternalVideoCallback(true, false);
        }
    }

    public void onRewardedVideoLoaded(bool isPrecache)
    {
	    
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
	    
    }

    public void onRewardedVideoExpired()
    {
	    
    }

    /// <summary>
    /// Defers the call by 0.1 s with LeanTween and clears the field after running it, so a stored
    /// callback runs at most once.
    /// </summary>
    private void CallExternalVideoCallback(bool loaded, bool success)
    {
        if (externalVideoCallback != null)
        {
            LeanTween.delayedCall(0.1f, () =>
            {
                if (externalVideoCallback != null)
                {
                    externalVideoCallback(loaded, success);
                }
                externalVideoCallback = null;
            });
        }
    }

    /// <summary>
    /// Same deferral and clearing for the full-screen callback, which onInterstitialClosed
    /// triggers.
    /// </summary>
    private void CallExternalFSCallback()
    {
        if (externalFSCallback != null)
        {
            LeanTween.delayedCall(0.1f, () =>
            {
                if (externalFSCallback != null)
                {
                    externalFSCallback();
                }
                externalFSCallback = null;
            });
        }
    }

    public void writeExternalStorageResponse(int result)
    {
	    
    }

    public void accessCoarseLocationResponse(int result)
    {
	    
    }
}
