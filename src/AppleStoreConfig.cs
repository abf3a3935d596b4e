/*
 * Fills the shared settings for BuildType.AppleStore in its constructor, which runs after the base
 * constructor has created Common and Ads. GetBundleId returns the constant below.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppleStoreConfig : BuildConfigurator
{
    public const string BundleId = "com.privito.circle";
    public AppleStoreConfig()
    {
        // Fields not set here keep the CommonSettings defaults, so subscription and analytics stay
        // enabled.
        CurrentBuildType = BuildType.AppleStore;
        Common.PlatformId = "1";
        Common.ServerConfigUrl =
            "https://games.example/services/projects/circle/data/v107/config/ios/config.json";
        Common.GoogleAnalyticsApiKey = "UA-00000000-0";
        Common.RateUri = "itms-apps://itunes.apple.com/app/id0000000000";
        Common.PlayGamesDisabled = true;
        Common.PrivacyPolicyDisabled = true;
        Ads.AppodealKey = "YOUR_APPODEAL_IOS_KEY";
    }

    public override string GetBundleId()
    {
        return BundleId;
    }
}
