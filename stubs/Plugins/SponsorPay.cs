// Stands in for the SponsorPay (Fyber) Unity plugin. No plugin instance is ever made, so offer walls, videos and interstitials have nothing and no event fires.
using UnityEngine;

namespace SponsorPay
{
    public delegate void BrandEngageRequestErrorReceivedHandler(string message);
    public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
    public delegate void BrandEngageResultHandler(string message);
    public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);
    public delegate void ErrorHandler(RequestError error);
    public delegate void InterstitialRequestErrorReceivedHandler(string message);
    public delegate void InterstitialRequestResponseReceivedHandler(bool offersAvailable);
    public delegate void InterstitialStatusCloseHandler(string closeReason);
    public delegate void InterstitialStatusErrorHandler(string message);
    public delegate void NativeExceptionHandler(string message);
    public delegate void OfferWallResultHandler(string message);

    public class RequestError { }

    public class SuccessfulCurrencyResponse { }

    public class SponsorPayPluginMonoBehaviour : MonoBehaviour
    {
        public static SponsorPayPlugin PluginInstance;
    }

    public class SponsorPayPlugin
    {
        /// <summary>
        /// This stub never raises any of these events, while the real plugin raises them from the
        /// native SDK's callbacks.
        /// </summary>
        public event DeltaOfCoinsResponseReceivedHandler OnDeltaOfCoinsReceived;
        public event ErrorHandler OnDeltaOfCoinsRequestFailed;
        public event NativeExceptionHandler OnNativeExceptionReceived;
        public event OfferWallResultHandler OnOfferWallResultReceived;
        public event InterstitialRequestResponseReceivedHandler OnInterstitialRequestResponseReceived;
        public event InterstitialRequestErrorReceivedHandler OnInterstitialRequestErrorReceived;
        public event InterstitialStatusCloseHandler OnInterstitialStatusCloseReceived;
        public event InterstitialStatusErrorHandler OnInterstitialStatusErrorReceived;
        public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
        public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
        public event BrandEngageResultHandler OnBrandEngageResultReceived;
        public event System.Action<string> videoAdStartedCB;
        public event System.Action<string> UserDidCompleteOfferCB;

        /// <summary>
        /// Starts nothing here, unlike the real plugin, which starts a session with the native SDK
        /// that the other calls and events depend on.
        /// </summary>
        public void Start(string appId, string userId, string securityToken) { }
        /// <summary>
        /// Opens nothing here, while the real plugin shows the offer wall and reports its result
        /// through OnOfferWallResultReceived.
        /// </summary>
        public void LaunchOfferWall(string currencyId) { }
        public void RequestNewCoins(string currencyId) { }
        public void StartBrandEngage() { }
        public void RequestBrandEngageOffers(string currencyId, bool queryVCS) { }
        public void ShowBrandEngageRewardNotification(bool showNotification) { }
        public void RequestInterstitialAds(string currencyId) { }
        public void ShowInterstitialAd() { }
        public void ShowVCSNotifications(bool showNotification) { }
        public void setVideoAdCaching(bool enabled) { }
        public void setInterstitialAdCaching(bool enabled) { }
    }
}
