/*
 * Wraps Chartboost interstitial and rewarded-video calls in instance methods that take a
 * CBLocation. Each action passes straight through to a static CBExternal function. The two events
 * and the stopped-callback methods attach handlers directly to static Chartboost events, so the
 * wrapper keeps no ad state of its own.
 */
using System;
using ChartboostSDK;
using JetBrains.Annotations;

namespace Life.Unity.Model
{
    public sealed class UnityAdvertisementChartBoost : IDisposable
    {
        /// <summary>
        /// Set from the plugin manager in the constructor and cleared by Dispose; no ad method goes
        /// through it.
        /// </summary>
        private Chartboost plugin;

        public UnityAdvertisementChartBoost(string androidAppSignature, string iosAppSignature)
        {
            // Takes a reference on the shared Chartboost component through the plugin manager, and
            // Dispose hands it back with UnrefComponent.
            this.plugin = UnityPluginManager.Instance.RefComponent<Chartboost>();
        }

        /// <summary>
        /// Handlers go onto a static Chartboost event, not onto this instance, so they stay
        /// attached after Dispose until they are removed through this accessor.
        /// </summary>
        [UsedImplicitly]
        public event Action<CBLocation> OnAdvertisingCachedEvent
        {
            add { Chartboost.didCacheInterstitialEvent += value; }
            remove { Chartboost.didCacheInterstitialEvent -= value; }
        }

        [UsedImplicitly]
        public event Action<CBLocation> OnAdvertisingWillDisplayEvent
        {
            add { Chartboost.didDisplayInterstitialEvent += value; }
            remove { Chartboost.didDisplayInterstitialEvent -= value; }
        }

        /// <summary>
        /// Adds the callback to the static dismiss event. Remove it with RemoveStoppedCallback
        /// using the same delegate, because Dispose leaves static handlers in place.
        /// </summary>
        public void AddStoppedCallback(Action<CBLocation> callback) { Chartboost.didDismissInterstitialEvent += callback; }

        public void RemoveStoppedCallback(Action<CBLocation> callback) { Chartboost.didDismissInterstitialEvent -= callback; }

        [UsedImplicitly]
        public void CacheAdvertisement(CBLocation location)
        {
            CBExternal.CacheInterstitial(location);
        }

        [UsedImplicitly]
        public bool HasAdvertisement(CBLocation location)
        {
            return CBExternal.HasInterstitial(location);
        }

        [UsedImplicitly]
        public void ShowAdvertisement(CBLocation location)
        {
            CBExternal.ShowInterstitial(location);
        }

        [UsedImplicitly]
        public void CloseAdvertisement(CBLocation location)
        {
            CBExternal.CloseInterstitial(location);
        }

        [UsedImplicitly]
        public bool HasRewardedAdvertisement(CBLocation location)
        {
            return CBExternal.HasRewardedVideo(location);
        }

        [UsedImplicitly]
        public void ShowRewardedAdvertisement(CBLocation location)
        {
            CBExternal.ShowRewardedVideo(location);
        }

        public void Dispose()
        {
            UnityPluginManager.Instance.UnrefComponent<Chartboost>();
            this.plugin = null;
        }
    }
}
