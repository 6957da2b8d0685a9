/*
 * Bridges a SponsorPay plugin MonoBehaviour to the game by holding its plugin instance and
 * re-raising its native callbacks as C# events. The constructor takes a reference on the
 * component, keeps the static PluginInstance, and wires up callbacks only on Android and iPhone.
 * Every request method and every forwarding handler checks that pluginInstance is non-null, so if
 * no instance was available each call does nothing. The coin, offer wall, BrandEngage and
 * interstitial callbacks flow into private events exposed through add/remove accessors, while
 * video-start and offer-complete callbacks reach public events through lambdas. A caller
 * subscribes to events, calls StartSponsorPay, and then makes requests whose results arrive later
 * through those events.
 */
using System;
using JetBrains.Annotations;
using SponsorPay;
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityAdvertisementSponsorPay : IDisposable
    {
        /// <summary>
        /// Private backing events: the public OnAdvertising* accessors below forward to these, and
        /// the handlers in this class are the only code that raises them.
        /// </summary>
        private event EventHandler<CoinDeltaArgs> CoinDeltaReceived;
        private event Action<string> OfferWallResultReceived;
        private event Action<string> BrandEngageRequestErrorReceived;
        private event Action<bool> BrandEngageRequestResponseReceived;
        private event Action<string> BrandEngageResultReceived;
        private event Action<bool> InterstitialRequestResponseReceived;
        private event Action<string> InterstitialRequestErrorReceived;
        private event Action<string> InterstitialStatusCloseReceived;
        private event Action<string> InterstitialStatusErrorReceived;

        /// <summary>
        /// Public events that the constructor feeds through lambdas. These fire only on the Android
        /// and iPhone paths, where the lambdas are attached.
        /// </summary>
        public event Action<string> videoAdStartedCB;
        public event Action<string> UserDidCompleteOfferCB;

        /// <summary>
        /// Read once in the constructor from the static PluginInstance; when it is null every
        /// method below becomes a no-op.
        /// </summary>
        private readonly SponsorPayPlugin pluginInstance;
        private readonly string appId;
        private readonly string userId;
        /// <summary>
        /// appId, userId and securityToken are stored only so StartSponsorPay can hand them to the
        /// plugin.
        /// </summary>
        private readonly string securityToken;

        public UnityAdvertisementSponsorPay(string appId, [NotNull] string userId, [NotNull] string securityToken)
        {
            // Referencing the component comes before reading the static PluginInstance below;
            // Dispose gives the reference back.
            UnityPluginManager.Instance.RefComponent<SponsorPayPluginMonoBehaviour>();
            this.pluginInstance = SponsorPayPluginMonoBehaviour.PluginInstance;
            this.appId = appId;
            this.userId = userId;
            this.securityToken = securityToken;

            // Only Android and iPhone attach callbacks. On every other platform no event in this
            // class is ever raised, although the request methods still call the plugin when
            // pluginInstance is non-null.
            switch (UnityEngine.Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    this.pluginInstance.OnDeltaOfCoinsReceived +=
                        new DeltaOfCoinsResponseReceivedHandler(this.DeltaOfCoinsResponseReceived);
                    // The ErrorHandler delegate binds to the RequestError overload of
                    // DeltaOfCoinsResponseReceived, which is empty, so a failed coin request
                    // raises no event.
                    this.pluginInstance.OnDeltaOfCoinsRequestFailed +=
                        new ErrorHandler(this.DeltaOfCoinsResponseReceived);
                    // Native exceptions are only logged; subscribers get no event for them.
                    this.pluginInstance.OnNativeExceptionReceived += new NativeExceptionHandler(this.NativeExceptionThrown);

                    this.pluginInstance.OnOfferWallResultReceived += new OfferWallResultHandler(this.OfferWallDidClose);

                    this.pluginInstance.OnInterstitialRequestResponseReceived +=
                        new InterstitialRequestResponseReceivedHandler(this.RequestInterstitialResponseReceived);
                    this.pluginInstance.OnInterstitialRequestErrorReceived +=
                        new InterstitialRequestErrorReceivedHandler(this.RequestInterstitialErrorReceived);
                    this.pluginInstance.OnInterstitialStatusCloseReceived +=
                        new InterstitialStatusCloseHandler(this.HandleInterstitialStatusClose);
                    this.pluginInstance.OnInterstitialStatusErrorReceived +=
                        new InterstitialStatusErrorHandler(this.HandleInterstitialStatusError);

                    this.pluginInstance.OnBrandEngageRequestErrorReceived +=
                        new BrandEngageRequestErrorReceivedHandler(this.HandleBrandEngageRequestError);
                    this.pluginInstance.OnBrandEngageRequestResponseReceived +=
                        new BrandEngageRequestResponseReceivedHandler(this.HandleBrandEngageRequestResponse);
                    this.pluginInstance.OnBrandEngageResultReceived +=
                        new BrandEngageResultHandler(this.HandleBrandEngageResult);
                    // The lambda checks the public event each time it runs, so handlers added
                    // after construction are still called. A null check stops an empty event from
                    // throwing.
                    this.pluginInstance.videoAdStartedCB += s => { if (this.videoAdStartedCB != null) this.videoAdStartedCB(s); };
                    this.pluginInstance.UserDidCompleteOfferCB += s => { if (this.UserDidCompleteOfferCB != null) this.UserDidCompleteOfferCB(s); };
                    break;
            }
        }

        [UsedImplicitly]
        public event EventHandler<CoinDeltaArgs>
            OnAdvertisingCoinDeltaReceived
        {
            add { this.CoinDeltaReceived += value; }
            remove { this.CoinDeltaReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingOfferWallResultReceived
        {
            add { this.OfferWallResultReceived += value; }
            remove { this.OfferWallResultReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingBrandEngageRequestErrorReceived
        {
            add { this.BrandEngageRequestErrorReceived += value; }
            remove { this.BrandEngageRequestErrorReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<bool> OnAdvertisingBrandEngageRequestResponseReceived
        {
            add { this.BrandEngageRequestResponseReceived += value; }
            remove { this.BrandEngageRequestResponseReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingBrandEngageResultReceived
        {
            add { this.BrandEngageResultReceived += value; }
            remove { this.BrandEngageResultReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<bool> OnAdvertisingInterstitialRequestResponseReceived
        {
            add { this.InterstitialRequestResponseReceived += value; }
            remove { this.InterstitialRequestResponseReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingInterstitialRequestErrorReceived
        {
            add { this.InterstitialRequestErrorReceived += value; }
            remove { this.InterstitialRequestErrorReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingInterstitialStatusCloseReceived
        {
            add { this.InterstitialStatusCloseReceived += value; }
            remove { this.InterstitialStatusCloseReceived -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingInterstitialStatusErrorReceived
        {
            add { this.InterstitialStatusErrorReceived += value; }
            remove { this.InterstitialStatusErrorReceived -= value; }
        }

        /// <summary>
        /// Only releases the component reference. Plugin callbacks attached in the constructor stay
        /// attached to this instance.
        /// </summary>
        public void Dispose()
        {
            UnityPluginManager.Instance.UnrefComponent<SponsorPayPluginMonoBehaviour>();
        }

        [UsedImplicitly]
        public void StartSponsorPay()
        {
            // Every public call follows this pattern: with no plugin instance it returns silently
            // and no error is reported.
            if (this.pluginInstance != null)
            {
                this.pluginInstance.Start(this.appId, this.userId, this.securityToken);
            }
        }

        [UsedImplicitly]
        public void LaunchAdvertisingOfferWall(string currencyId = null)
        {
            if (this.pluginInstance != null)
            {
                this.pluginInstance.LaunchOfferWall(currencyId);
            }
        }

        /// <summary>
        /// The result arrives asynchronously through OnAdvertisingCoinDeltaReceived, or not at all
        /// if the request fails.
        /// </summary>
        [UsedImplicitly]
        public void RequestNewAdvertisingCoins(string currencyId = null)
        {
            if (this.pluginInstance != null)
            {
                this.pluginInstance.RequestNewCoins(currencyId);
            }
        }

        void DeltaOfCoinsResponseReceived(double deltaOfCoins, string latestTransactionId)
        {
            // Both checks must hold; with no subscribers the delta is dropped rather than queued.
            if (this.pluginInstance != null && this.CoinDeltaReceived != null)
            {
                // Wraps the two native values in one args object; for example, a delta of 25 with
                // transaction id "t1" reaches handlers as CoinDelta 25 and LatestTransactionId
                // "t1", with this wrapper as the sender.
                this.CoinDeltaReceived.Invoke(this, new CoinDeltaArgs(deltaOfCoins, latestTransactionId));
            }
        }

        // ReSharper disable once UnusedParameter.Local
        void DeltaOfCoinsResponseReceived(RequestError error)
        {
        }

        [UsedImplicitly]
        public void StartBrandEngage()
        {
            if (this.pluginInstance != null) this.pluginInstance.StartBrandEngage();
        }

        [UsedImplicitly]
        public void RequestNewBrandEngageOffers(string currencyId, bool skipRewardNotifications)
        {
            if (this.pluginInstance != null)
            {
                this.pluginInstance.RequestBrandEngageOffers(currencyId, skipRewardNotifications);
            }
        }

        void HandleBrandEngageRequestError(string errorMessage)
        {
            if (this.pluginInstance != null && this.BrandEngageRequestErrorReceived != null)
            {
                this.BrandEngageRequestErrorReceived(errorMessage);
            }
        }

        /// <summary>
        /// Public, so it can also be called directly, but it still raises nothing when
        /// pluginInstance is null.
        /// </summary>
        public void HandleBrandEngageRequestResponse(bool offersAvailable)
        {
            if (this.pluginInstance != null && this.BrandEngageRequestResponseReceived != null)
            {
                this.BrandEngageRequestResponseReceived(offersAvailable);
            }
        }

        /// <summary>
        /// The result string is passed on unchanged; callers can compare it against the
        /// BrandEngageResult constants below.
        /// </summary>
        public void HandleBrandEngageResult(string result)
        {
            if (this.pluginInstance != null && this.BrandEngageResultReceived != null)
            {
                this.BrandEngageResultReceived(result);
            }
        }

        [UsedImplicitly]
        public void StartInterstitialAds(string currencyId = null)
        {
            if (this.pluginInstance != null)
            {
                this.pluginInstance.RequestInterstitialAds(currencyId);
            }
        }

        [UsedImplicitly]
        public void ShowInterstitialAd()
        {
            if (this.pluginInstance != null)
            {
                this.pluginInstance.ShowInterstitialAd();
            }
        }

        /// <summary>
        /// The adAvailable value is passed through as-is; a caller would normally wait for true
        /// before calling ShowInterstitialAd.
        /// </summary>
        public void RequestInterstitialResponseReceived(bool adAvailable)
        {
            if (this.pluginInstance != null && this.InterstitialRequestResponseReceived != null)
            {
                this.InterstitialRequestResponseReceived(adAvailable);
            }
        }

        public void RequestInterstitialErrorReceived(string message)
        {
            if (this.pluginInstance != null && this.InterstitialRequestErrorReceived != null)
            {
                this.InterstitialRequestErrorReceived(message);
            }
        }

        /// <summary>
        /// Raised after an interstitial closes, with the plugin's status string.
        /// </summary>
        public void HandleInterstitialStatusClose(string status)
        {
            if (this.pluginInstance != null && this.InterstitialStatusCloseReceived != null)
            {
                this.InterstitialStatusCloseReceived(status);
            }
        }

        public void HandleInterstitialStatusError(string message)
        {
            if (this.pluginInstance != null && this.InterstitialStatusErrorReceived != null)
            {
                this.InterstitialStatusErrorReceived(message);
            }
        }

        [UsedImplicitly]
        public void SetBrandEngageRewardNotificationVisible(bool visible)
        {
            if (this.pluginInstance != null) this.pluginInstance.ShowBrandEngageRewardNotification(visible);
        }

        /// <summary>
        /// Passes the caching flag straight to the plugin; lowercase names match the plugin's own
        /// methods.
        /// </summary>
        public void setVideoAdCaching(bool enabled)
        {
            if (this.pluginInstance != null) this.pluginInstance.setVideoAdCaching(enabled);
        }

        public void setInterstitialAdCaching(bool enabled)
        {
            if (this.pluginInstance != null) this.pluginInstance.setInterstitialAdCaching(enabled);
        }

        [UsedImplicitly]
        public void SetVCSNotificationsVisible(bool visible)
        {
            if (this.pluginInstance != null) this.pluginInstance.ShowVCSNotifications(visible);
        }

        /// <summary>
        /// Attached to OnOfferWallResultReceived, so it runs when the plugin reports the offer wall
        /// result.
        /// </summary>
        public void OfferWallDidClose(string result)
        {
            if (this.pluginInstance != null && this.OfferWallResultReceived != null)
            {
                this.OfferWallResultReceived(result);
            }
        }

        void NativeExceptionThrown(string error)
        {
            // Logs the native message and stops there: the exception is not rethrown and does not
            // reach any event.
            Log.Error("SponsorPay native exception", error);
        }

        public void RequestNewCoinsError(string specialError)
        {
        }

        /// <summary>
        /// Arguments object holding information about the latest coin delta response.
        /// </summary>
        public class CoinDeltaArgs : EventArgs
        {
            /// <summary>
            /// Values are set once here; both property setters are private, so the args cannot
            /// change after creation.
            /// </summary>
            public CoinDeltaArgs(double deltaOfCoins, string latestTransactionId)
            {
                this.CoinDelta = deltaOfCoins;
                this.LatestTransactionId = latestTransactionId;
            }


            private double coinDelta;

            /// <summary>
            /// Delta of coins.
            /// </summary>
            public double CoinDelta
            {
                get { return this.coinDelta; }
                private set { this.coinDelta = value; }
            }


            private string latestTransactionId;

            /// <summary>
            /// Latest transaction ID.
            /// </summary>
            public string LatestTransactionId
            {
                get { return this.latestTransactionId; }
                private set { this.latestTransactionId = value; }
            }
        }


        /// <summary>
        /// Named status strings for BrandEngage results; this class itself never compares against
        /// them.
        /// </summary>
        public static class BrandEngageResult
        {
            /// <summary>
            /// Result status constant when result is finished.
            /// </summary>
            public const string Finished = "CLOSE_FINISHED";

            /// <summary>
            /// Result status constant when result is aborted.
            /// </summary>
            public const string Aborted = "CLOSE_ABORTED";

            /// <summary>
            /// Result status constant when result is an error.
            /// </summary>
            public const string Error = "ERROR";
        }
    }
}
