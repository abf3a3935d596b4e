/*
 * Configures the Amazon build. The constructor overwrites the shared defaults after the base
 * constructor has created Common and Ads, and GetBundleId reports this type's bundle constant.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmazonConfig : BuildConfigurator
{
    public const string BundleId = "com.bravinor.circle.amazon";

    public AmazonConfig()
    {
        CurrentBuildType = BuildType.Amazon;
        Common.PlatformId = "3";
        Common.ServerConfigUrl =
            "https://games.example/services/projects/circle/data/v120/config/amazon/config.json";
        Common.SubscriptionEnabled = false;

        Common.PlayGamesDisabled = true;
        Common.PrivacyPolicyDisabled = true;
    }

    public override string GetBundleId()
    {
        return BundleId;
    }
}
