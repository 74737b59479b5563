/*
 * Holds per-store build settings in four settings objects and exposes one lazily built instance.
 * The first read of Instance picks a subclass from BuildTypeSettings under a lock. The protected
 * constructor creates the settings with their defaults, and the subclass constructor then
 * overwrites the fields it needs.
 */
using UnityEngine;

public class BuildConfigurator
{

    public enum BuildType
    {
        GooglePlay,
        AppleStore,
        Amazon
    }

    private static BuildConfigurator instance;

    public static BuildConfigurator Instance
    {
        get
        {
            // The lock lets concurrent first reads build only one configurator; later reads still
            // take the lock.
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

    private static object _lock = new object();

    /// <summary>
    /// Set by each store subclass in its constructor.
    /// </summary>
    public BuildType CurrentBuildType { get; protected set; }

    /// <summary>
    /// Empty here; store subclasses such as GooglePlayConfig return their own id.
    /// </summary>
    public virtual string GetBundleId()
    {
        return string.Empty;
    }


    public CommonSettings Common { get; protected set; }

    public AdsSettings Ads { get; protected set; }

    public SocialSettings Social { get; protected set; }

    public HintsSettings Hints { get; protected set; }


    /// <summary>
    /// Runs before the subclass constructor body, so subclasses can assign into Common, Ads, Social
    /// and Hints straight away.
    /// </summary>
    protected BuildConfigurator()
    {
        Common = new CommonSettings();

        Ads = new AdsSettings();

        Social = new SocialSettings();

        Hints = new HintsSettings();
    }

    private static BuildConfigurator createConfigurator()
    {
        BuildType buildType = Singleton<BuildTypeSettings>.inst.BuildType;
        // Unless OverridePlatfrom is set, every type other than Amazon becomes GooglePlay:
        // AppleStore with the flag off builds GooglePlayConfig, and with it on builds
        // AppleStoreConfig.
        if (!Singleton<BuildTypeSettings>.inst.OverridePlatfrom && buildType != BuildType.Amazon)
        {
            buildType = BuildType.GooglePlay;
        }
        switch (buildType)
        {
            case BuildType.AppleStore:
                return new AppleStoreConfig();
            case BuildType.Amazon:
                return new AmazonConfig();
            default:
                return new GooglePlayConfig();
        }
    }

    //===================================================

    public class CommonSettings
    {
        // Флаг для отключения офферов в сборке. Можно отключать через сервер-конфиг.
        public bool OffersDisabled = false;

        // Флаг для отключения подгрузки данных из облака в сборке. Можно отключать через сервер-конфиг.
        public bool SynchronizationDisabled = false;

        public string PlatformId = string.Empty;

        public string ServerConfigUrl = string.Empty;

        public bool FlurryAnalyticsEnabled = true;

        public bool GoogleAnalyticsEnabled = true;

        public bool FirebaseAnalyticsEnabled = true;

        public bool DevtodevAnalyticsEnabled = true;

        public bool FBAnalyticsEnabled = true;

        public string FlurryApiKey = string.Empty;

        public string GoogleAnalyticsApiKey = string.Empty;

        public string DevtodevAnalyticsApiKey = string.Empty;

        public string DevtodevAnalyticsSecret = string.Empty;

        public string ContactMail = string.Empty;

        public bool PrivacyPolicyEnabled = true;

        public string PrivacyPolicyUrl = string.Empty;

        public string RateUri = string.Empty;

        public string JonesUri = string.Empty;

        public bool ShowRecomendationBanner = true;

        public bool TransferProgress = true;
    }

    public class AdsSettings
    {
        public bool AdsEnabled = true;

        public bool HintForVideoEnabled = true;

        public string IronSourceAppKey = string.Empty;

        public string GoogleMobileAdsBannerId = string.Empty;
    }

    public class SocialSettings
    {
        public bool ShowSocialBlock = false;

        public string FacebookPageLink = "http://facebook.com/example.games";

        public string FacebookAppLink = "fb://page/0000000000000000";
    }

    /// <summary>
    /// Hint counts granted for various events; UpgradeHints is the gift ApplicationController.Start
    /// gives when IsNewVersion reports a new build.
    /// </summary>
    public class HintsSettings
    {
        public int StartHints = 5;

        public int UpgradeHints = 1;

        public int VideoHints = 1;

        public int NotificationHints = 2;

        public int BossHints = 1;

        public int RateHints = 3;
    }
}
