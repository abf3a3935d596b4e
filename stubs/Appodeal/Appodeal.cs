// Stand-in for the Appodeal ads plug-in: no ads are served; initialize marks the requested types as
// loaded, show calls the listener as a finished ad would, banners only keep a visible flag; every call
// is logged.
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialShown();
        void onInterstitialClosed();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface IPermissionGrantedListener
    {
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER_BOTTOM = 2;
        public const int REWARDED_VIDEO = 4;

        public enum LogLevel
        {
            Debug = 1
        }

        public static bool BannerVisible;

        private static int loadedTypes;
        private static IInterstitialAdListener interstitialListener;
        private static IRewardedVideoAdListener rewardedVideoListener;

        public static void disableLocationPermissionCheck()
        {
            Debug.Log("Appodeal: disableLocationPermissionCheck");
        }

        public static void disableWriteExternalStoragePermissionCheck()
        {
            Debug.Log("Appodeal: disableWriteExternalStoragePermissionCheck");
        }

        public static void setLogLevel(LogLevel logLevel)
        {
            Debug.Log("Appodeal: setLogLevel " + logLevel);
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
            Debug.Log("Appodeal: setAutoCache " + adTypes + " " + autoCache);
        }

        public static void initialize(string appKey, int adTypes)
        {
            Debug.Log("Appodeal: initialize " + adTypes);
            loadedTypes |= adTypes;
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            Debug.Log("Appodeal: setInterstitialCallbacks");
            interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            Debug.Log("Appodeal: setRewardedVideoCallbacks");
            rewardedVideoListener = listener;
        }

        public static void setTabletBanners(bool value)
        {
            Debug.Log("Appodeal: setTabletBanners " + value);
        }

        public static bool isLoaded(int adTypes)
        {
            // The Appodeal SDK reports a type as loaded only once an ad for it has downloaded.
            // Here every requested bit only needs to have been passed to initialize, so isLoaded(1
            // | 4) needs both 1 and 4.
            var loaded = (loadedTypes & adTypes) == adTypes;
            Debug.Log("Appodeal: isLoaded " + adTypes + " = " + loaded);
            return loaded;
        }

        public static bool show(int adTypes, string placement)
        {
            Debug.Log("Appodeal: show " + adTypes + " " + placement);
            if ((loadedTypes & adTypes) != adTypes)
            {
                return false;
            }
            if (adTypes == BANNER_BOTTOM)
            {
                BannerVisible = true;
            }
            else if (adTypes == INTERSTITIAL)
            {
                // The listener methods run inside show, before it returns. The SDK calls them
                // later, as the ad is displayed and closed.
                interstitialListener?.onInterstitialShown();
                interstitialListener?.onInterstitialClosed();
            }
            else if (adTypes == REWARDED_VIDEO)
            {
                rewardedVideoListener?.onRewardedVideoShown();
                // A fixed reward of 1 named Reward is passed, where the SDK passes the reward
                // configured for the app.
                rewardedVideoListener?.onRewardedVideoFinished(1, "Reward");
                rewardedVideoListener?.onRewardedVideoClosed(true);
            }
            return true;
        }

        public static void hide(int adTypes)
        {
            Debug.Log("Appodeal: hide " + adTypes);
            if (adTypes == BANNER_BOTTOM)
            {
                BannerVisible = false;
            }
        }

        public static void onResume()
        {
            Debug.Log("Appodeal: onResume");
        }
    }
}
