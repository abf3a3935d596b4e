/*
 * Fills the shared settings for BuildType.Samsung, turning off subscriptions, play games and the
 * privacy policy, and leaving the analytics, rate and ads keys at their empty defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class SamsungConfig : BuildConfigurator
{
    public const string BundleId = "com.bravinor.circle.samsung";

    public SamsungConfig()
    {
        CurrentBuildType = BuildType.Samsung;
        Common.PlatformId = "8";
        Common.ServerConfigUrl = "https://games.example/services/projects/circle/data/v120/config/samsung/config.json";
        Common.SubscriptionEnabled = false;
        Common.PlayGamesDisabled = true;
        Common.PrivacyPolicyDisabled = true;
    }

    public override string GetBundleId()
    {
        return BundleId;
    }
}
