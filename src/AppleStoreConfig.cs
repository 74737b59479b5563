/// <summary>
/// Configures the Apple Store build in the same way as the Amazon one: the constructor fills the
/// Common, Ads and Social settings, and GetBundleId returns this class's bundle constant.
/// </summary>
public class AppleStoreConfig : BuildConfigurator
{
	public const string		BundleId				= "com.pelretec.sjpt";

	/// <summary>
	/// SynchronizationDisabled is never assigned here, so it keeps whatever value it already had.
	/// </summary>
	public AppleStoreConfig()
	{
		CurrentBuildType						= BuildType.AppleStore;
		
		Common.PlatformId						= "1";
		
		Common.ServerConfigUrl					= "https://games.example/services/projects/hex.nd/data/v140/config/ios/config.json";
		
		Common.FlurryApiKey						= "";
		
		Common.GoogleAnalyticsApiKey			= "";

		Common.DevtodevAnalyticsApiKey			= "";
		Common.DevtodevAnalyticsSecret			= "";
		
		Common.ContactMail						= "support@games.example";
		Common.PrivacyPolicyUrl					= "https://games.example/site/policy.html";
		
		Common.RateUri							= "itms-apps://itunes.apple.com/app/idYOUR_APP_ID?action=write-review";
		Common.JonesUri							= "itms-apps://itunes.apple.com/app/idYOUR_CROSSPROMO_APP_ID";
        
        Common.TransferProgress					= false;

        Ads.IronSourceAppKey					= "";
		Ads.GoogleMobileAdsBannerId				= "";

		Social.FacebookAppLink					= "fb://profile/YOUR_FACEBOOK_PAGE_ID";   // Url for mobile Facebook application
	}

	public override string GetBundleId()
	{
		return BundleId;
	}
}
