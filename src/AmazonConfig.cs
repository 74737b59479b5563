/// <summary>
/// Configures the Amazon build: the constructor sets the build type and writes platform, server
/// config, analytics keys, support contacts, store links, sync and ad settings into the Common and
/// Ads settings. GetBundleId overrides the base method and returns this class's bundle constant.
/// </summary>
public class AmazonConfig : BuildConfigurator
{
	public const string		BundleId				= "com.bravinor.hex.nd.amazon";
	public const string		ChartboostAppId			= "YOUR_CHARTBOOST_APP_ID";
	public const string		ChartboostAppSignature	= "YOUR_CHARTBOOST_APP_SIGNATURE";

	public AmazonConfig()
	{
		CurrentBuildType						= BuildType.Amazon;
		
		Common.PlatformId						= "3";
		
		Common.ServerConfigUrl					= "https://games.example/services/projects/hex.nd/data/v1/config/amazon/config.json";
		
		Common.FlurryApiKey						= "";
		
		Common.GoogleAnalyticsApiKey			= "";

		Common.DevtodevAnalyticsApiKey			= "";
		Common.DevtodevAnalyticsSecret			= "";

		Common.ContactMail						= "support@games.example";
		Common.PrivacyPolicyUrl					= "https://games.example/site/policy.html";

		Common.RateUri							= "amzn://apps/android?asin=YOUR_ASIN";
		Common.JonesUri							= "market://details?id=com.bravinor.jones.google&referrer=utm_source%3DCrystalux%26utm_medium%3DCrosspromo";
        // Synchronization is switched off only in this configuration. The Apple Store constructor
        // leaves this setting unassigned.
        Common.SynchronizationDisabled			= true;

        Common.TransferProgress					= false;

		Ads.IronSourceAppKey					= "";
		Ads.GoogleMobileAdsBannerId				= "";
	}

	public override string GetBundleId()
	{
		return BundleId;
	}
}
