/*
 * Fills the shared settings for BuildType.GooglePlay, which BuildConfigurator also uses for every
 * build type other than Amazon and Samsung, and returns the bundle constant.
 */
using UnityEngine;
using UnityEngine.UI;

public class GooglePlayConfig : BuildConfigurator
{
    public const string BundleId = "com.privito.circle";

    public GooglePlayConfig()
    {
        CurrentBuildType = BuildType.GooglePlay;
        Common.PlatformId = "2";
        Common.ServerConfigUrl =
            "https://games.example/services/projects/circle/data/v120/config/gp/config.json";
        Common.GoogleAnalyticsApiKey = "UA-00000000-0";
        Common.RateUri = "market://details?id=com.privito.circle";
        // Only this configurator sets a privacy-policy URL; the others keep it empty.
        Common.PrivacyPolicyUrl = "https://www.iubenda.com/privacy-policy/00000000";
        Ads.AppodealKey = "YOUR_APPODEAL_ANDROID_KEY";
    }

    public override string GetBundleId()
    {
        return BundleId;
    }
}
