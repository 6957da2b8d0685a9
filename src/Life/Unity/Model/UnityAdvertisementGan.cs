/*
 * Drives a GANSdkPlugin component on a GameObject that the constructor creates, and re-exposes its
 * ten callbacks as events on this class. Each plugin callback goes to a private GAN* handler,
 * which raises the matching private event only when it has subscribers. The two setup handlers
 * also update IsSetup. A caller subscribes to the public events, calls Setup, and waits for
 * OnAdvertisingSetupFinished before it prefetches or plays ads. Dispose detaches the same ten
 * handlers that the constructor attached.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Life.Unity.Model
{
    public partial class UnityAdvertisementGan : IDisposable
    {
        /// <summary>
        /// These private events hold the subscribers. The public add/remove accessors further down
        /// only forward to them, and the GAN* handlers are the only code that raises them.
        /// </summary>
        [UsedImplicitly]
        private event Action OnAdvertisingWillShowEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingPrefetchingDidCompleteEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingNotAvailableEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingIsReadyToPlayEvent;
        [UsedImplicitly]
        private event Action<string> OnAdvertisingEventTrackedEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingFailedToLoadEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingDidHideEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingClickedEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingSetupFailedEvent;
        [UsedImplicitly]
        private event Action OnAdvertisingSetupFinishedEvent;

        /// <summary>
        /// Name given to each GameObject the constructor creates. Every new wrapper creates another
        /// object with this name.
        /// </summary>
        private const string GanSDKGameObjectName = "GANSdkPlugin";
        /// <summary>
        /// Sent to the plugin by Setup; it is not used anywhere else.
        /// </summary>
        private readonly string publisherId;
        private readonly GANSdkPlugin plugin;

        public UnityAdvertisementGan(string publisherId)
        {
            this.publisherId = publisherId;
            // The component goes on a freshly created GameObject, so every instance owns a
            // separate plugin rather than sharing one.
            plugin = new GameObject(GanSDKGameObjectName).AddComponent<GANSdkPlugin>();

            // Each subscription uses a method group on this instance, so Dispose can remove
            // exactly the same delegates with -=.
            plugin.onAdvertisingSetupFailedEvent += this.GANSetupFailed;
            plugin.onAdvertisingSetupFinishedEvent += this.GANSetupFinished;
            plugin.onAdvertisingWillShowEvent += this.GANWillShow;
            plugin.onAdvertisingPrefetchingDidCompleteEvent += this.GANPrefetchingDidComplete;
            plugin.onAdvertisingNotAvailableEvent += this.GANNotAvailable;
            plugin.onAdvertisingIsReadyToPlayEvent += this.GANIsReadyToPlay;
            plugin.onAdvertisingEventTrackedEvent += this.GANEventTracked;
            plugin.onAdvertisingFailedToLoadEvent += this.GANFailedToLoad;
            plugin.onAdvertisingDidHideEvent += this.GANDidHide;
            plugin.onAdvertisingClickedEvent += this.GANClicked;
        }

        /// <summary>
        /// Detaches all ten handlers in the same order they were attached. After this, plugin
        /// callbacks no longer reach this wrapper's events, but the GameObject and its component
        /// are left in the scene.
        /// </summary>
        public void Dispose()
        {
            plugin.onAdvertisingSetupFailedEvent -= this.GANSetupFailed;
            plugin.onAdvertisingSetupFinishedEvent -= this.GANSetupFinished;
            plugin.onAdvertisingWillShowEvent -= this.GANWillShow;
            plugin.onAdvertisingPrefetchingDidCompleteEvent -= this.GANPrefetchingDidComplete;
            plugin.onAdvertisingNotAvailableEvent -= this.GANNotAvailable;
            plugin.onAdvertisingIsReadyToPlayEvent -= this.GANIsReadyToPlay;
            plugin.onAdvertisingEventTrackedEvent -= this.GANEventTracked;
            plugin.onAdvertisingFailedToLoadEvent -= this.GANFailedToLoad;
            plugin.onAdvertisingDidHideEvent -= this.GANDidHide;
            plugin.onAdvertisingClickedEvent -= this.GANClicked;
        }

        [UsedImplicitly]
        public event Action OnAdvertisingWillShow
        {
            add { this.OnAdvertisingWillShowEvent += value; }
            remove { this.OnAdvertisingWillShowEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingPrefetchingDidComplete
        {
            add { this.OnAdvertisingPrefetchingDidCompleteEvent += value; }
            remove { this.OnAdvertisingPrefetchingDidCompleteEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingNotAvailable
        {
            add { this.OnAdvertisingNotAvailableEvent += value; }
            remove { this.OnAdvertisingNotAvailableEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingIsReadyToPlay
        {
            add { this.OnAdvertisingIsReadyToPlayEvent += value; }
            remove { this.OnAdvertisingIsReadyToPlayEvent -= value; }
        }

        [UsedImplicitly]
        public event Action<string> OnAdvertisingEventTracked
        {
            add { this.OnAdvertisingEventTrackedEvent += value; }
            remove { this.OnAdvertisingEventTrackedEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingFailedToLoad
        {
            add { this.OnAdvertisingFailedToLoadEvent += value; }
            remove { this.OnAdvertisingFailedToLoadEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingDidHide
        {
            add { this.OnAdvertisingDidHideEvent += value; }
            remove { this.OnAdvertisingDidHideEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingClicked
        {
            add { this.OnAdvertisingClickedEvent += value; }
            remove { this.OnAdvertisingClickedEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingSetupFailed
        {
            add { this.OnAdvertisingSetupFailedEvent += value; }
            remove { this.OnAdvertisingSetupFailedEvent -= value; }
        }

        [UsedImplicitly]
        public event Action OnAdvertisingSetupFinished
        {
            add { this.OnAdvertisingSetupFinishedEvent += value; }
            remove { this.OnAdvertisingSetupFinishedEvent -= value; }
        }


        /// <summary>
        /// Starts false. Only GANSetupFinished sets it to true, and GANSetupFailed or Unregister
        /// set it back to false.
        /// </summary>
        private bool isSetup;

        [UsedImplicitly]
        public bool IsSetup
        {
            get { return this.isSetup; }
            private set { this.isSetup = value; }
        }

        /// <summary>
        /// Registration finishes asynchronously: IsSetup does not change here, only when the plugin
        /// later calls back setup-finished or setup-failed.
        /// </summary>
        public void Setup()
        {
            this.plugin.registerWithPublisherID(this.publisherId);
        }

        /// <summary>
        /// Undoes Setup's registration for this wrapper: IsSetup is false until Setup succeeds again.
        /// </summary>
        public void Unregister()
        {
            this.IsSetup = false;
        }

        /// <summary>
        /// Issues the same playAdvertising call as ShowInterstitialAdvertisement, so the two
        /// methods are interchangeable.
        /// </summary>
        public void DisplayRandomAd()
        {
            this.plugin.playAdvertising();
        }

        public void ShowInterstitialAdvertisement()
        {
            this.plugin.playAdvertising();
        }

        public void PrefetchAdvertisements()
        {
            // Completion is reported through OnAdvertisingPrefetchingDidComplete, or through
            // OnAdvertisingFailedToLoad or OnAdvertisingNotAvailable if the plugin raises those.
            this.plugin.startPrefetch();
        }

        private void GANSetupFailed()
        {
            // The flag is updated before subscribers run, so a setup-failed handler that reads
            // IsSetup already sees false.
            this.IsSetup = false;
            // Raising an event that has no subscribers would throw NullReferenceException, so
            // every forwarding handler checks for null first.
            if (this.OnAdvertisingSetupFailedEvent != null)
            {
                this.OnAdvertisingSetupFailedEvent();
            }
        }

        private void GANSetupFinished()
        {
            // Set before the event fires, so a handler reacting to setup-finished can call
            // IsSetup-dependent code right away.
            this.IsSetup = true;
            if (this.OnAdvertisingSetupFinishedEvent != null)
            {
                this.OnAdvertisingSetupFinishedEvent();
            }
        }

        private void GANWillShow()
        {
            if (this.OnAdvertisingWillShowEvent != null)
            {
                this.OnAdvertisingWillShowEvent();
            }
        }

        private void GANPrefetchingDidComplete()
        {
            if (this.OnAdvertisingPrefetchingDidCompleteEvent != null)
            {
                this.OnAdvertisingPrefetchingDidCompleteEvent();
            }
        }

        private void GANNotAvailable()
        {
            if (this.OnAdvertisingNotAvailableEvent != null)
            {
                this.OnAdvertisingNotAvailableEvent();
            }
        }

        private void GANIsReadyToPlay()
        {
            if (this.OnAdvertisingIsReadyToPlayEvent != null)
            {
                this.OnAdvertisingIsReadyToPlayEvent();
            }
        }

        /// <summary>
        /// The only callback that carries data; the event name string is handed on unchanged.
        /// </summary>
        private void GANEventTracked(string eventName)
        {
            if(this.OnAdvertisingEventTrackedEvent != null)
            {
                this.OnAdvertisingEventTrackedEvent(eventName);
            }
        }

        private void GANFailedToLoad()
        {
            if (this.OnAdvertisingFailedToLoadEvent != null)
            {
                this.OnAdvertisingFailedToLoadEvent();
            }
        }

        private void GANDidHide()
        {
            if (this.OnAdvertisingDidHideEvent != null)
            {
                this.OnAdvertisingDidHideEvent();
            }
        }

        private void GANClicked()
        {
            if (this.OnAdvertisingClickedEvent != null)
            {
                this.OnAdvertisingClickedEvent();
            }
        }
    }
}
