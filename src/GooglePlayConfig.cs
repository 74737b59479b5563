/// <summary>
/// Google Play build settings: the base constructor creates default settings objects, this
/// constructor overwrites ids, service addresses and keys, and GetBundleId returns the store id.
/// </summary>
public class GooglePlayConfig : BuildConfigurator
{
    /// <summary>
    /// The same id is repeated inside RateUri below, so a change here needs the same change there.
    /// </summary>
    public const string BundleId = "com.pelretec.hex.nd";


    public GooglePlayConfig()
    {

        ///////////////////////////////
        //Настройки сборки
        //////////////////////////////

        CurrentBuildType = BuildType.GooglePlay;


        ///////////////////////////////
        //Данные для ассистента
        //////////////////////////////        

        Common.PlatformId = "2"; // GP


        ///////////////////////////////
        //Сервер-конфиг
        //////////////////////////////

        Common.ServerConfigUrl = "https://studio.example/services/projects/hex.nd/data/v140/config/gp/config.json";

        ///////////////////////////////
        //Аналитика
        //////////////////////////////

        Common.FlurryApiKey = "";

        Common.GoogleAnalyticsApiKey = "";

        Common.DevtodevAnalyticsApiKey = "";

        Common.DevtodevAnalyticsSecret = "";


        ///////////////////////////////
        //Экран "Контакты" и рейтинг
        //////////////////////////////

        Common.ContactMail = "support@studio.example";

        Common.PrivacyPolicyUrl = "https://studio.example/site/policy.html";

        Common.RateUri = "market://details?id=com.pelretec.hex.nd";

        Common.JonesUri = "market://details?id=com.bravinor.jones.google&referrer=utm_source%3DCrystalux%26utm_medium%3DCrosspromo";

        ///////////////////////////////
        //Реклама
        //////////////////////////////

        Ads.IronSourceAppKey = "";

        Ads.GoogleMobileAdsBannerId = "";

    }

    /// <summary>
    /// Returns the BundleId constant in place of the base class's empty string.
    /// </summary>
    public override string GetBundleId()
    {
        return BundleId;
    }


}
