/*
 * Holds per-store settings in one lazily created instance. The first read of Instance picks a
 * subclass from BuildSettings.BuildType, and that subclass's constructor overwrites the defaults
 * that the base constructor put in Common and Ads.
 */
using UnityEngine;

public class BuildConfigurator
{
    public class CommonSettings
    {
        public bool PlayGamesDisabled;
        public bool PrivacyPolicyDisabled;
        public string PlatformId = string.Empty;
        public string ServerConfigUrl = string.Empty;
        public bool GoogleAnalyticsEnabled = true;
        public string GoogleAnalyticsApiKey = string.Empty;
        public bool ShowRatePopup = true;
        public string RateUri = string.Empty;
        public bool SubscriptionEnabled = true;
        public string PrivacyPolicyUrl = string.Empty;
    }

    public class AdsSettings
    {
        public bool AdsEnabled = true;
        public string AppodealKey = string.Empty;
    }

    public enum BuildType
    {
        GooglePlay,
        AppleStore,
        Amazon,
        Samsung,
        Testing
    }

    public CommonSettings Common { get; protected set; }
    public AdsSettings Ads { get; protected set; }

    public BuildType CurrentBuildType { get; protected set; }

    private static BuildConfigurator instance = null;
    private static readonly object _lock = new object();

    public static BuildConfigurator Instance
    {
        get
        {
            // The lock makes concurrent first reads create a single configurator; later reads
            // still take the lock but only return the cached one.
            lock (_lock)
            {
                if (instance == null)
                {
                    instance = createConfigurator();
                }

                return instance;
            }
        }
    }

    protected BuildConfigurator()
    {
        // Creating both objects here lets subclass constructors, which run after this one, assign
        // their fields directly.
        Common = new CommonSettings();
        Ads = new AdsSettings();
    }

    public virtual string GetBundleId()
    {
        return string.Empty;
    }

    private static BuildConfigurator createConfigurator()
    {
        BuildType type = Singleton<BuildSettings>.Instance.BuildType;

        // Testing, like every type other than Amazon or Samsung, is turned into GooglePlay here
        // and so gets GooglePlayConfig.
        if (type != BuildType.Amazon
            && type != BuildType.Samsung)
        {
            type = BuildType.GooglePlay;
        }

        switch (type)
        {
            case BuildType.AppleStore:
                return new AppleStoreConfig();

            case BuildType.Amazon:
                return new AmazonConfig();

            case BuildType.Samsung:
                return new SamsungConfig();

            case BuildType.GooglePlay:
            default:
                return new GooglePlayConfig();
        }
    }
}
