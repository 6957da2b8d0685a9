using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Network.Http.Client;
using Common.Network.Rest;
using Common.Serialization;
using Common.Utility;
using Life.Model;
using UnityEngine;
using PropertyAttribute = Common.Serialization.PropertyAttribute;
using za;

internal class Config {
    #region Constants

    /// <summary>
    /// The key and IV come from bhw at type initialisation, so every read of the settings file in
    /// this process uses the same pair.
    /// </summary>
    private static readonly string key = bhw.fJ();
    private static readonly string iv = bhw.fj();
    /// <summary>
    /// The same salt bytes are passed twice to the decrypt call below; changing them breaks
    /// decryption of any file produced with the current value.
    /// </summary>
    private static readonly byte[] salt = System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER_SALT_PLACEHOLDER");

    // Subfolder of the local progress files; the transaction group is the key UnityBootstrap loads Config/Transaction under.
    internal const string ProgressBackupSupport = "progress";
    internal const string _TRANSACTION_GROUP_APPLICATION = "Config/Transaction";

    #endregion

    /// <summary>Application specific configuration.</summary>
    [Property("application")] public Config.ApplicationConfig Application = new Config.ApplicationConfig();

    /// <summary>Resource specific configuration.</summary>
    [Property("resources")] public Config.ResourceConfig Resources = new Config.ResourceConfig();

    /// <summary>Online specific configuration.</summary>
    [Property("online")] public Config.OnlineConfig Online = new Config.OnlineConfig();

    /// <summary>Progress specific configuration.</summary>
    [Property("progress")] public Config.ProgressConfig Progress = new Config.ProgressConfig();

    /// <summary>Amazon specific configuration.</summary>
    [Property("amazon")] public Config.AmazonConfig Amazon = new Config.AmazonConfig();

    /// <summary>Apple specific configuration.</summary>
    [Property("apple")] public Config.AppleConfig Apple = new Config.AppleConfig();

    /// <summary>Google specific configuration.</summary>
    [Property("google")] public Config.GoogleConfig Google = new Config.GoogleConfig();

    /// <summary>Plugins specific configurations.</summary>
    [Property("plugins")] public Config.PluginsConfig Plugins = new Config.PluginsConfig();

    /// <summary>
    /// Private so that instances only come from GetInstance through the INI handler.
    /// </summary>
    private Config() {}

    /// <summary>
    /// Shared instance; stays null after a failed load, so the next GetInstance call tries the
    /// resource again.
    /// </summary>
    private static Config config;
    private IApplicationContext applicationContext;
    private Config.Packages package;

    /// <summary>Loads and decrypts the configuration once and returns the shared instance.</summary>
    public static Config GetInstance(IApplicationContext context) {
        // There is no lock here, so two threads calling at once can both load and one result
        // replaces the other.
        if (config == null) {
            UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load(bhw.fg(), typeof (TextAsset)) as TextAsset;

            // A missing resource is only logged, and callers then receive null rather than an
            // exception.
            if (null != textAsset) {
                // The resource text must be Base64; any other content throws FormatException,
                // which is not caught here.
                byte[] cipherText = System.Convert.FromBase64String(textAsset.text);
                IniHandler iniHandler = new IniHandler();
                // The 1000 is passed as the iteration count of the derivation step and must match
                // the value the file was encrypted with.
                string plainText = EncryptHelper.DecryptToString(cipherText, key, iv, salt, salt, 1000);

                // The object returned by the handler becomes the shared instance, so field
                // initialisers here only matter for entries the file leaves out.
                config = iniHandler.BaseDeserialize<Config>(plainText);
                // The context is set only on the first successful load; later calls with a
                // different context keep the first one.
                config.applicationContext = context;
            } else {
                Debug.LogError(bhw.fH());
            }
        }

        return config;
    }

    /// <summary>
    ///   [Online] Requests the levels url from the configured analytics host.
    /// </summary>
    /// <returns>Returns the levels url, or null if the request failed.</returns>
    public string GetLevelsUrl() {
        // Any failure, including bad host or port values and timeouts, is turned into a null
        // return instead of an exception.
        try {
            // The 5000 is passed to the factory as its timeout, assumed to be in milliseconds, so
            // a call can block the caller for about five seconds.
            SocketHttpRequestFactory httpClientRequestFactory = new SocketHttpRequestFactory(5000);
            // Port is a ushort, so the cast to int always fits the UriBuilder range of 0 to 65535.
            Uri baseUri = new UriBuilder(Online.Analytics.Scheme, Online.Analytics.Host, (int) Online.Analytics.Port).Uri;
            RestClient restClient = new RestClient(httpClientRequestFactory, baseUri);

            // A new client is built on every call; nothing is cached, so each call makes a fresh
            // network request.
            string levelsUrl = restClient.Get<string>(bhw.fh()).ReadAsText();

            return levelsUrl;
        } catch(Exception) {
            return null;
        }
    }

    /// <summary>Gets the distribution package, derived from the payment configuration and the application package name.</summary>
    public Config.Packages Package {
        get {
            // Undefined is used as the not-yet-computed marker, so the result is worked out once
            // and reused afterwards.
            if (package == Config.Packages.Undefined) {
                // Amazon payment wins over Google payment when both are enabled.
                if (Amazon.Payment.Enabled) {
                    package = Config.Packages.AmazonGarroza;
                } else if (!Google.Payment.Enabled) {
                    package = Config.Packages.GalrotroPeldador;
                } else {
                    // Only reached when Google payment is enabled; needs the context set in
                    // GetInstance, otherwise this throws NullReferenceException.
                    string packageName = applicationContext.GetPackageName();

                    // The checks run in order, so a name that matches both substrings becomes
                    // GooglePeldador.
                    if (packageName.Contains(bhw.fI())) {
                        package = Config.Packages.GooglePeldador;
                    } else if (packageName.Contains(bhw.fi())) {
                        package = Config.Packages.GoogleCyreVex;
                    } else {
                        package = Config.Packages.GoogleSolriLio;
                    }
                }
            }

            // No branch here produces AppleDorvora, so that value never comes from this property.
            return package;
        }
    }

    #region Helper classes

    // i18n keys and leaderboard ids
    internal static class Localization {
        internal static class FrontEnd {
            internal const string CLOUD_TEXT_BACKUP01 = "CLOUD_TEXT_BACKUP01";
            internal const string CLOUD_TEXT_BACKUP02 = "CLOUD_TEXT_BACKUP02";
            internal const string FACEBOOK_WF_MSG = "FACEBOOK_WF_MSG";
            internal const string POPUP_FRIENDS_ADD = "POPUP_FRIENDS_ADD";
            internal const string POPUP_FRIENDS_TITLE = "POPUP_FRIENDS_TITLE";
            internal const string RETRY_DOWNLOAD_PROGRESS_TITLE = "RETRY_DOWNLOAD_PROGRESS_TITLE";
            internal const string RETRY_DOWNLOAD_PROGRESS_TEXT = "RETRY_DOWNLOAD_PROGRESS_TEXT";
            internal const string RETRY_DOWNLOAD_PROGRESS_YES = "RETRY_DOWNLOAD_PROGRESS_YES";
            internal const string RETRY_DOWNLOAD_PROGRESS_NO = "RETRY_DOWNLOAD_PROGRESS_NO";
        }

        internal static class IxdeRix {
            internal const string ERROR_REPORT_REPLY = "ERROR_REPORT_REPLY";
            internal const string ERROR_REPORT_RESULT = "ERROR_REPORT_RESULT";
        }
    }

    internal static class Leaderboards {
        internal const string ADMINISTRATOR_ANDROID = "ADMINISTRATOR_ANDROID";
        internal const string CASTLE_COMMANDER_ANDROID = "CASTLE_COMMANDER_ANDROID";
        internal const string CITY_CELEBRITY_ANDROID = "CITY_CELEBRITY_ANDROID";
        internal const string SMARTEST_SLEEPY_HEAD_ANDROID = "SMARTEST_SLEEPY_HEAD_ANDROID";
        internal const string WIDE_AWAKE_CITIZEN_ANDROID = "WIDE_AWAKE_CITIZEN_ANDROID";
        internal const string XY_ICTROL_ANDROID = "XY_ICTROL_ANDROID";
    }

    public sealed class ApplicationConfig {
        /// <summary>If true the target device sleep state will be overridden to 'prevent sleep'.</summary>
        [Property("preventsleep")] public bool PreventSleep;
    }

    public sealed class ResourceConfig {
        #region Constructor / Deconstructor

        public ResourceConfig() {}

        #endregion

        /// <summary>
        /// Entries are only appended; if the setter runs more than once the list keeps all earlier
        /// values.
        /// </summary>
        private IList<int> resolutions = new List<int>(2);

        /// <summary>
        /// Private setter used only by the property binder to fill the list from a comma separated
        /// value.
        /// </summary>
        [Property("resolutions")]
        private string ResolutionsValue {
            set {
                // Empty entries are dropped, so "720,,1080" gives two values; an entry of only
                // spaces is not dropped and fails in int.Parse.
                string[] tokens = value.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);

                foreach(string token in tokens) {
                    // A non-numeric or out-of-range token throws FormatException or
                    // OverflowException, which is not caught here.
                    resolutions.Add(int.Parse(token.Trim()));
                }
            }
        }

        /// <summary>[Resolutions] Gets a read-only list of (render) resolutions.</summary>
        public ICollection<int> Resolutions {
            get {
                // Returns a read-only wrapper over the live list rather than a copy.
                return new ReadOnlyList<int>(resolutions);
            }
        }
    }

    public sealed class OnlineConfig {
        /// <summary>Web configuration.</summary>
        [Property("web")] public Config.OnlineConfig.OnlineWebConfig Web = new Config.OnlineConfig.OnlineWebConfig();

        /// <summary>Analytics configuration.</summary>
        [Property("analytics")] public Config.OnlineConfig.OnlineAnalyticsConfig Analytics = new Config.OnlineConfig.OnlineAnalyticsConfig();

        #region Constructor / Deconstructor

        public OnlineConfig() {}

        #endregion

        #region Helper classes

        public sealed class OnlineWebConfig {
            /// <summary>Url to webpage that will be loaded directly after gameclient starts. If SSO should be used this url must lead to a
            /// device specific site according to the logged in user.</summary>
            [Property("mobilehomepage")] public string MobileHomepage;

            /// <summary>Url to devices' browser help page.</summary>
            [Property("mobilehelppage")] public string MobileHelpPage;

            /// <summary>Url to devices' browser support page.</summary>
            [Property("mobilesupportpage")] public string MobileSupportPage;
        }

        public sealed class OnlineAnalyticsConfig {
            /// <summary>[SUPER ADMIN ONLY] If false this will disable any analytics.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Analytics URI scheme.</summary>
            [Property("scheme")] public string Scheme;

            /// <summary>Analytics URI host name eg. example.com.</summary>
            [Property("host")] public string Host;

            /// <summary>Analytics URI port.</summary>
            [Property("port")] public ushort Port;

            /// <summary>Public key for submitting analytics</summary>
            [Property("publickey")] public string PublicKey;

            /// <summary>[SUPER ADMIN ONLY] If false this will disable tracking of events.</summary>
            [Property("trackevents")] public bool TrackEvents;

            /// <summary>[CUSTOMER ADMIN ONLY] If false this will disable tracking of defects.</summary>
            [Property("trackdefects")] public bool TrackDefects;

            /// <summary>[CUSTOMER ADMIN ONLY] If false this will disable tracking of meters.</summary>
            [Property("trackmeters")] public bool TrackMeters;

            /// <summary>[EXPERIMENTAL ONLY] If false this will disable tracking of polls.</summary>
            [Property("trackpolls")] public bool TrackPolls;

            /// <summary>[EXPERIMENTAL ONLY] If false this will disable tracking of rating polls.</summary>
            [Property("trackratingpolls")] public bool TrackRatingPolls;

            /// <summary>[CUSTOMER ADMIN ONLY] If false this will disable tracking of device information.</summary>
            [Property("trackdevice")] public bool TrackDevice;

            /// <summary>
            /// Default value not bound to a file entry, so the settings file cannot change it.
            /// </summary>
            public string BaseUri = bhw.kd();
        }

        #endregion
    }

    public sealed class ProgressConfig {
        /// <summary>If true any progress (eg. user.xml, stats.xml) will be encrypted using the specified ciphers.</summary>
        [Property("encrypt")] public bool Encrypt;

        /// <summary>
        /// Fallback key and IV pair read from the "encryptkey2" and "encryptiv2" entries.
        /// </summary>
        [Property("encryptkey")] public string EncryptKey;
        [Property("encryptiv")] public string EncryptIv;
        [Property("encryptkey2")] public string EncryptKeyFallback;
        [Property("encryptiv2")] public string EncryptIvFallback;
    }

    public sealed class AmazonConfig {
        /// <summary>Amazon payment specific configuration.</summary>
        [Property("payment")] public AmazonConfig.AmazonConfigPaymentConfig Payment = new AmazonConfig.AmazonConfigPaymentConfig();

        public sealed class AmazonConfigPaymentConfig {
            /// <summary>If true Amazon In-App Purchasing should be activated.</summary>
            [Property("enabled")] public bool Enabled;
        }
    }

    public sealed class AppleConfig {
        /// <summary>If the client runs 5 or more times (sessions) and if this config entry is true client will prompt the player to review the app in ITunes.</summary>
        [Property("promptreview")] public bool PromptReview;

        /// <summary>ITunes Application Id used for review app teaser.</summary>
        [Property("itunesappid")] public string ITunesAppId;

        /// <summary>Apple specific IOS configration.</summary>
        [Property("cloud")] public AppleConfig.AppleConfigCloudConfig Cloud = new AppleConfig.AppleConfigCloudConfig();

        /// <summary>Apple specific payment configration.</summary>
        [Property("payment")] public AppleConfig.AppleConfigPaymentConfig Payment = new AppleConfig.AppleConfigPaymentConfig();

        public sealed class AppleConfigCloudConfig {
            /// <summary>If true the local save game progress will be synchronized with apples' cloud server.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Prompt the player to migrate his save game progress to cloud.</summary>
            [Property("startprompt")] public bool StartPrompt;
        }

        public sealed class AppleConfigPaymentConfig {
            /// <summary>If true Apple In-App Purchasing should be activated.</summary>
            [Property("enabled")] public bool Enabled;
        }
    }

    public sealed class GoogleConfig {
        /// <summary>If the client runs 5 or more times (sessions) and if this config entry is true client will prompt the player to review the app in Playstore. This requires that google play install receipt has been written by googlepaystore client prior to launch.</summary>
        [Property("promptreview")] public bool PromptReview;

        /// <summary>Google specific game services configuration.</summary>
        [Property("gameservices")] public GoogleConfig.GooglePlayGameServicesConfig GameServices = new GoogleConfig.GooglePlayGameServicesConfig();

        /// <summary>Google specific payment configration.</summary>
        [Property("payment")] public GoogleConfig.GooglePaymentConfig Payment = new GoogleConfig.GooglePaymentConfig();

        public sealed class GooglePaymentConfig {
            /// <summary>If true Google Iab Purchasing should be activated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Google Iab RSA-2048 Public key.</summary>
            [Property("key")] public string Key;
        }

        public sealed class GooglePlayGameServicesConfig {
            /// <summary>Google Play Game Services App Id.</summary>
            [Property("appid")] public string AppId;

            /// <summary>Google Play Game Services Client id (web application).</summary>
            [Property("clientid")] public string ClientId;

            /// <summary>Google Play Game Services storage specific configuration.</summary>
            [Property("storage")] public GoogleConfig.GooglePlayGameServicesConfig.GooglePlayGameServicesStorageConfig Storage = new GoogleConfig.GooglePlayGameServicesConfig.GooglePlayGameServicesStorageConfig();

            /// <summary>Google Play Game Services achievements specific configuration.</summary>
            [Property("achievements")] public GoogleConfig.GooglePlayGameServicesConfig.GooglePlayGameServicesAchievementsConfig Achievements = new GoogleConfig.GooglePlayGameServicesConfig.GooglePlayGameServicesAchievementsConfig();

            public sealed class GooglePlayGameServicesStorageConfig {
                /// <summary>If true the local save game progress will be synchronized with googles' cloud server.</summary>
                [Property("enabled")] public bool Enabled;

                /// <summary>Prompt the player to migrate his save game progress to cloud.</summary>
                [Property("startprompt")] public bool StartPrompt;
            }

            public sealed class GooglePlayGameServicesAchievementsConfig {
                /// <summary>Synchronize in-game achievements with google play game services.</summary>
                [Property("enabled")] public bool Enabled;
            }
        }
    }

    public sealed class PluginsConfig {
        /// <summary>Analytics configuration</summary>
        [Property("flurry")] public Config.PluginsConfig.FlurryConfig Flurry = new Config.PluginsConfig.FlurryConfig();

        /// <summary>Analytics configuration</summary>
        [Property("adjustio")] public Config.PluginsConfig.AdjustIoConfig AdjustIo = new Config.PluginsConfig.AdjustIoConfig();

        /// <summary>Analytics configuration</summary>
        [Property("gameanalytics")] public Config.PluginsConfig.GameAnalyticsConfig GameAnalytics = new Config.PluginsConfig.GameAnalyticsConfig();

        /// <summary>Analytics configuration</summary>
        [Property("googleanalytics")] public Config.PluginsConfig.GoogleAnalyticsConfig GoogleAnalytics = new Config.PluginsConfig.GoogleAnalyticsConfig();

        /// <summary>Plugin configuration for SponsorPay</summary>
        [Property("sponsorpay")] public Config.PluginsConfig.SponsorPayConfig SponsorPay = new Config.PluginsConfig.SponsorPayConfig();

        /// <summary>Plugin configuration for Tapjoy</summary>
        [Property("tapjoy")] public Config.PluginsConfig.TapjoyConfig Tapjoy = new Config.PluginsConfig.TapjoyConfig();

        /// <summary>Plugin configuration for GAN</summary>
        [Property("gan")] public Config.PluginsConfig.GanConfig Gan = new Config.PluginsConfig.GanConfig();

        /// <summary>Plugin configuration for Peldador</summary>
        [Property("peldador")] public Config.PluginsConfig.PeldadorConfig Peldador = new Config.PluginsConfig.PeldadorConfig();

        /// <summary>Plugin configuration for ChartBoost</summary>
        [Property("chartboost")] public Config.PluginsConfig.ChartBoostConfig ChartBoost = new Config.PluginsConfig.ChartBoostConfig();

        /// <summary>Plugin configuration for MobileAppTracking</summary>
        [Property("mobileapptracking")] public Config.PluginsConfig.MobileAppTrackingConfig MobileAppTracking = new Config.PluginsConfig.MobileAppTrackingConfig();

        /// <summary>Plugin configuration for Facebook</summary>
        [Property("facebook")] public Config.PluginsConfig.FacebookConfig Facebook = new Config.PluginsConfig.FacebookConfig();

        /// <summary>Plugin configuration for IxdeRix</summary>
        [Property("ixderix")] public Config.PluginsConfig.IxdeRixConfig IxdeRix = new Config.PluginsConfig.IxdeRixConfig();

        public sealed class FlurryConfig {
            /// <summary>If false Flurry will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>If false Flurry will not track any events.</summary>
            [Property("trackevents")] public bool TrackEvents;

            /// <summary>If false Flurry will not report any errors.</summary>
            [Property("trackerrors")] public bool TrackErrors;

            /// <summary>Key must contain a valid Flurry product API key.</summary>
            [Property("key")] public string Key;

            /// <summary>
            /// Five minutes expressed in milliseconds: 5 * 60 * 1000 = 300000.
            /// </summary>
            public int SessionResumeTime = 5 * 60 * 1000;
        }

        public sealed class AdjustIoConfig {
            /// <summary>If false Adjust will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Adjust app token.</summary>
            [Property("apptoken")] public string AppToken;
        }

        public sealed class GameAnalyticsConfig {
            /// <summary>If false GameAnalytics will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>GameKey contains a game identifier.</summary>
            [Property("gamekey")] public string GameKey;

            /// <summary>SecretKey contains the appsecret of the app.</summary>
            [Property("secretkey")] public string SecretKey;

            /// <summary>ApiKey contains the public key of the app.</summary>
            [Property("apikey")] public string ApiKey;
        }

        public sealed class GoogleAnalyticsConfig {
            /// <summary>If false Google Analytics will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Key must contain a valid Google Analytics web property id.</summary>
            [Property("trackingid")] public string TrackingId;
        }

        public sealed class SponsorPayConfig {
            /// <summary>If false SponsorPay will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>App Id.</summary>
            [Property("appid")] public string AppId;

            /// <summary>Security token.</summary>
            [Property("securitytoken")] public string SecurityToken;
        }

        public sealed class TapjoyConfig {
            /// <summary>If false Tapjoy will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>App Id.</summary>
            [Property("appid")] public string AppId;

            /// <summary>Secret key.</summary>
            [Property("secretkey")] public string SecretKey;
        }

        public sealed class GanConfig {
            /// <summary>If false GAN will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>PublisherId is the chosen web publisher id.</summary>
            [Property("publisherid")] public string PublisherId;
        }

        public sealed class PeldadorConfig {
            /// <summary>If false Peldador will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;
        }

        public sealed class ChartBoostConfig {
            /// <summary>If false ChartBoost will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Chartboost Application Log ID. Login to your Chartboost account to find a unique application log id for this game.</summary>
            [Property("appid")] public string AppId;

            /// <summary>Chartboost Application Signature. Login to your Chartboost account to find a unique application signature for this game.</summary>
            [Property("appsignature")] public string AppSignature;
        }

        public sealed class MobileAppTrackingConfig {
            /// <summary>If false MobileAppTracking will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Advertiser Id. Shows up on MobileAppTracking.com under Dashboard area.</summary>
            [Property("advertiserid")] public string AdvertiserId;

            /// <summary>Advertiser Key. Shows up on MobileAppTracking.com under Dashboard area.</summary>
            [Property("advertiserkey")] public string AdvertiserKey;

            /// <summary>Site Id. Shows up on MobileAppTracking.com under Ad Network area.</summary>
            [Property("siteid")] public string SiteId;

            /// <summary>If true purchases will be verified.</summary>
            [Property("verifypurchases")] public bool VerifyPurchases;
        }

        public sealed class FacebookConfig {
            /// <summary>If false Facebook will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;

            /// <summary>Facebook App identifier.</summary>
            [Property("appid")] public string AppId;

            /// <summary>Facebook App app link url.</summary>
            [Property("appurl")] public string AppUrl;

            /// <summary>Facebook App franchise app link icon url.</summary>
            [Property("iconurl")] public string IconUrl;
        }

        public sealed class IxdeRixConfig {
            /// <summary>If false IxdeRix will be deactivated.</summary>
            [Property("enabled")] public bool Enabled;
        }
    }

    /// <summary>
    /// The numbers are explicit, so a stored value keeps its meaning when members are added or
    /// reordered.
    /// </summary>
    [Serializable]
    internal enum Packages : uint {
        //Not set
        Undefined = 0U,

        //Via Google Play store
        GoogleSolriLio = 1U,

        //Via Google Play store
        GooglePeldador = 2U,

        //Via Google Play store
        GoogleCyreVex = 3U,

        //Via Apple App Store
        AppleDorvora = 10U,

        //Via Amazon Apps Marketplace
        AmazonGarroza = 20U,

        //Via operator app gallery
        GalrotroPeldador = 30U,
    }

    #endregion
}
