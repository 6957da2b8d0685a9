/*
 * Wraps the Tapjoy plugin for coin-based offers. The constructor acquires the plugin component and
 * attaches all of its callbacks only when running on Android. Actions go through static
 * TapjoyPlugin calls, and their results come back through the attached callbacks. Only the
 * get-points and spend-points success callbacks reach the outside, through the CoinsReceived and
 * CoinsSpent events, each carrying the point count in a CoinsArgs. Dispose releases the component
 * and detaches the callbacks when an instance was acquired.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityAdvertisementTapjoy : IDisposable
    {
        /// <summary>
        /// Private backing events for the public accessors below; only GetTapPointsSucceeded and
        /// SpendTapPointsSucceeded raise them.
        /// </summary>
        private event EventHandler<CoinsArgs> CoinsReceived;
        private event EventHandler<CoinsArgs> CoinsSpent;

        /// <summary>
        /// Non-null only on Android. On other platforms it stays null, which is why Dispose checks
        /// it before detaching.
        /// </summary>
        private readonly TapjoyPlugin pluginInstance;
        private readonly string appId;
        private readonly string securityToken;

        public UnityAdvertisementTapjoy(string appId, [NotNull] string securityToken)
        {
            this.appId = appId;
            this.securityToken = securityToken;
            // Every callback subscription happens inside this check, so on other platforms none of
            // this class's events can fire.
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // The component comes from the shared plugin manager; Dispose returns it with
                // UnrefComponent.
                this.pluginInstance = UnityPluginManager.Instance.RefComponent<TapjoyPlugin>();
                this.pluginInstance.connectCallSucceeded += this.ConnectCallSucceeded;
                this.pluginInstance.connectCallFailed += this.ConnectCallFailed;
                this.pluginInstance.getTapPointsSucceeded += this.GetTapPointsSucceeded;
                this.pluginInstance.getTapPointsFailed += this.GetTapPointsFailed;
                this.pluginInstance.spendTapPointsSucceeded += this.SpendTapPointsSucceeded;
                this.pluginInstance.spendTapPointsFailed += this.SpendTapPointsFailed;
                this.pluginInstance.awardTapPointsSucceeded += this.AwardTapPointsSucceeded;
                this.pluginInstance.awardTapPointsFailed += this.AwardTapPointsFailed;
                this.pluginInstance.tapPointsEarned += this.TapPointsEarned;
                this.pluginInstance.getFullScreenAdSucceeded += this.GetFullScreenAdSucceeded;
                this.pluginInstance.getFullScreenAdFailed += this.GetFullScreenAdFailed;
                this.pluginInstance.getDisplayAdSucceeded += this.GetDisplayAdSucceeded;
                this.pluginInstance.getDisplayAdFailed += this.GetDisplayAdFailed;
                this.pluginInstance.videoAdStarted += this.VideoAdStarted;
                this.pluginInstance.videoAdFailed += this.VideoAdFailed;
                this.pluginInstance.videoAdCompleted += this.VideoAdCompleted;
                this.pluginInstance.viewOpened += this.ViewOpened;
                this.pluginInstance.viewClosed += this.ViewClosed;
                this.pluginInstance.showOffersFailed += this.ShowOffersFailed;
            }
        }

        [UsedImplicitly]
        public event EventHandler<CoinsArgs> OnAdvertisingCoinsReceived
        {
            add { this.CoinsReceived += value; }
            remove { this.CoinsReceived -= value; }
        }

        [UsedImplicitly]
        public event EventHandler<CoinsArgs> OnAdvertisingCoinsSpent
        {
            add { this.CoinsSpent += value; }
            remove { this.CoinsSpent -= value; }
        }

        /// <summary>
        /// The reference is released first and the handlers are detached after; the null check
        /// skips detaching when the constructor ran off Android.
        /// </summary>
        public void Dispose()
        {
            UnityPluginManager.Instance.UnrefComponent<TapjoyPlugin>();
            if (this.pluginInstance != null)
            {
                this.pluginInstance.connectCallSucceeded -= this.ConnectCallSucceeded;
                this.pluginInstance.connectCallFailed -= this.ConnectCallFailed;
                this.pluginInstance.getTapPointsSucceeded -= this.GetTapPointsSucceeded;
                this.pluginInstance.getTapPointsFailed -= this.GetTapPointsFailed;
                this.pluginInstance.spendTapPointsSucceeded -= this.SpendTapPointsSucceeded;
                this.pluginInstance.spendTapPointsFailed -= this.SpendTapPointsFailed;
                this.pluginInstance.awardTapPointsSucceeded -= this.AwardTapPointsSucceeded;
                this.pluginInstance.awardTapPointsFailed -= this.AwardTapPointsFailed;
                this.pluginInstance.tapPointsEarned -= this.TapPointsEarned;
                this.pluginInstance.getFullScreenAdSucceeded -= this.GetFullScreenAdSucceeded;
                this.pluginInstance.getFullScreenAdFailed -= this.GetFullScreenAdFailed;
                this.pluginInstance.getDisplayAdSucceeded -= this.GetDisplayAdSucceeded;
                this.pluginInstance.getDisplayAdFailed -= this.GetDisplayAdFailed;
                this.pluginInstance.videoAdStarted -= this.VideoAdStarted;
                this.pluginInstance.videoAdFailed -= this.VideoAdFailed;
                this.pluginInstance.videoAdCompleted -= this.VideoAdCompleted;
                this.pluginInstance.viewOpened -= this.ViewOpened;
                this.pluginInstance.viewClosed -= this.ViewClosed;
                this.pluginInstance.showOffersFailed -= this.ShowOffersFailed;
            }
            GC.SuppressFinalize(this);
        }

        [UsedImplicitly]
        public void GetTapjoyConnection()
        {
            // Attaches the calling thread to the Java VM before the native connect call, which
            // goes through JNI.
            AndroidJNI.AttachCurrentThread();
            // Static call: it does not depend on pluginInstance, so it runs even when the
            // constructor set nothing up.
            TapjoyPlugin.RequestTapjoyConnect(this.appId, this.securityToken);
        }

        [UsedImplicitly]
        public void ShowTapjoyOffers()
        {
            TapjoyPlugin.ShowOffers();
        }

        [UsedImplicitly]
        public void FetchCoinTotals()
        {
            // The total comes back through OnAdvertisingCoinsReceived once the plugin reports
            // success; a failed request raises nothing.
            TapjoyPlugin.GetTapPoints();
        }

        [UsedImplicitly]
        public void SubtractCoins(int coins)
        {
            // For example, SubtractCoins(10) asks the plugin to spend 10 points; on success
            // OnAdvertisingCoinsSpent fires with whatever point count the plugin reports back.
            TapjoyPlugin.SpendTapPoints(coins);
        }

        private void ConnectCallSucceeded()
        {
        }

        private void ConnectCallFailed()
        {
        }

        private void GetTapPointsSucceeded(int points)
        {
            // With no subscribers the reported points are dropped, and the null check keeps an
            // empty event from throwing.
            if (this.CoinsReceived != null)
            {
                this.CoinsReceived(this, new CoinsArgs(points));
            }
        }

        private void GetTapPointsFailed()
        {
        }

        private void SpendTapPointsSucceeded(int points)
        {
            // Raises the spent event with this wrapper as sender and the plugin's point count
            // wrapped in CoinsArgs.
            if (this.CoinsSpent != null)
            {
                this.CoinsSpent(this, new CoinsArgs(points));
            }
        }

        private void SpendTapPointsFailed()
        {
        }

        private void AwardTapPointsSucceeded()
        {
        }

        private void AwardTapPointsFailed()
        {
        }

        private void TapPointsEarned(int points)
        {
        }

        private void GetFullScreenAdSucceeded()
        {
        }

        private void GetFullScreenAdFailed()
        {
        }

        private void GetDisplayAdSucceeded()
        {
        }

        private void GetDisplayAdFailed()
        {
        }

        private void VideoAdStarted()
        {
        }

        private void VideoAdFailed()
        {
        }

        private void VideoAdCompleted()
        {
        }

        private void ViewOpened(TapjoyViewType type)
        {
        }

        private void ViewClosed(TapjoyViewType type)
        {
        }

        private void ShowOffersFailed()
        {
        }

        /// <summary>
        /// Arguments object holding information about the total coins.
        /// </summary>
        public class CoinsArgs : EventArgs
        {
            /// <summary>
            /// Stores the count once; the private setter keeps the args fixed after construction.
            /// </summary>
            public CoinsArgs(int coins)
            {
                this.Coins = coins;
            }


            private int coins;

            /// <summary>
            /// Total coins.
            /// </summary>
            public int Coins
            {
                get { return this.coins; }
                private set { this.coins = value; }
            }
        }
    }
}
