/*
 * Drives rewarded video ads. A HUD opens when the view starts, and events from the HUD and the ad
 * view both go to HandleViewEvent, which opens the ad view, starts playback or grants a reward.
 * GetState reads the persistent counters in VideoAdState from PlayerPrefs as JSON under keyState,
 * and ResetState writes them back. OpenView loads that state and recomputes its StateId through
 * UpdateState; in the initializing state it also creates the plugin and a VideoAdViewJob, then
 * starts plugin setup, after which the plugin callbacks move the state on. While the ad view
 * exists, an update callback reopens it once the interlock time has passed, and OnRemove saves the
 * state and releases the view, plugin and job.
 */
#region Usings.

using Life.Controller ;
using Life.Model;
using Life.Unity.Common.Mvc ;
using Life.Unity.Model ;
using Life.Unity.Utility;
using Life.Unity.View ;
using System;
using Common.Mvc;
using Common.Serialization;
using Common.Linq;

#endregion
namespace CastleLife.View
{
    internal sealed class VideoAdMediator : UnityMediator<VideoAdMediator>
    {
        #region Static.

        /// <summary>
        /// IsSupportedInCountry looks the given code up in this one-entry list.
        /// </summary>
        private static readonly string[] SupportedCountries = new[]
            {
                Res.Bb1
            };

        #endregion
        #region Fields.

        /// <summary>
        /// Passed to the plugin when OpenView first creates it.
        /// </summary>
        private readonly string publisherId;

        /// <summary>
        /// Wraps HandleUpdateCallback; OpenView registers it, ResetView unregisters it and OnRemove
        /// disposes it.
        /// </summary>
        private readonly UnityUpdateHandlerCallbackHelper updateHandlerCallbackHelper;

        /// <summary>
        /// PlayerPrefs key under which the serialized VideoAdState is written and read.
        /// </summary>
        private readonly string keyState;

        private readonly Common.Serialization.JsonHandler json;

        private readonly string asset;

        private readonly string hudAsset;

        /// <summary>
        /// Created lazily by OpenView while the state is INITIALIZING; until then it is null, and
        /// several methods check for that.
        /// </summary>
        private UnityAdvertisementGan plugin;

        private VideoAdViewComponent viewComponent;

        private VideoAdHudViewComponent hudViewComponent;

        /// <summary>
        /// Null until the first OpenView loads it from PlayerPrefs; OnRemove saves it only if it
        /// was loaded.
        /// </summary>
        private VideoAdState state;

        private VideoAdSettings settings;

        /// <summary>
        /// A new job wrapping the current plugin is built each time OpenView runs in the
        /// INITIALIZING state.
        /// </summary>
        private VideoAdViewJob viewJob;

        #endregion
        #region Constructors & destructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAdMediator"/> class.
        /// </summary>
        public VideoAdMediator(string publisherId, UpdateHandler updateHandler, string asset, string hudAsset)
        {
            this.keyState = Res.Bg1;
            this.json = new Common.Serialization.JsonHandler();
            this.publisherId = publisherId;

            this.updateHandlerCallbackHelper = new UnityUpdateHandlerCallbackHelper(updateHandler, HandleUpdateCallback);

            this.settings = new VideoAdSettings();

            this.asset = asset;
            this.hudAsset = hudAsset;
        }

        #endregion
        #region Public.

        /// <summary>
        /// Determines if video ads might be enabled based on the given user country.
        /// </summary>
        /// <param name="isoCountryCode">The user country code.</param>
        /// <returns>True if video ads might be enabled or false otherwise.</returns>
        public static bool IsSupportedInCountry(string isoCountryCode)
        {
            return SupportedCountries.Contains(isoCountryCode);
        }

        /// <summary>
        /// Determines if the given GAN configuration names a backend for mobile devices.
        /// </summary>
        public static bool HasBackendForMobile(string backend)
        {
            // Any non-empty string counts as a backend; null and the empty string give false.
            return !string.IsNullOrEmpty(backend);
        }

        #endregion
        #region Inherited methods.

        /// <inheritdoc />
        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this, new[] { ViewStartedNotification.ID });
        }

        /// <inheritdoc />
        public override void HandleNotification(IViewNotification notification)
        {
            if (ViewStartedNotification.ID == notification.GetID())
            {
                // hudViewComponent is created in Initialize, so Initialize must run before
                // ViewStarted arrives.
                this.hudViewComponent.Open();
            }
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            this.hudViewComponent = new VideoAdHudViewComponent(this.Facade,this.hudAsset);
            // HUD events share HandleViewEvent with the ad view, so an Open from the HUD reaches
            // OpenView.
            this.hudViewComponent.OnEvent += this.HandleViewEvent;

            base.Initialize();
        }

        /// <inheritdoc />
        public override void OnRemove()
        {
            this.updateHandlerCallbackHelper.Dispose();

            if (null != this.state)
            {
                // ResetState serializes the state into PlayerPrefs, so the view counts and the
                // interlock finish time remain stored after removal.
                this.ResetState(this.state);
            }

            this.ResetView();

            if (null != plugin)
            {
                // The seven handlers removed here match the seven that OpenView adds.
                plugin.Unregister();
                plugin.OnAdvertisingSetupFinished -= OnInit;
                plugin.OnAdvertisingSetupFailed -= OnInitErr;
                plugin.OnAdvertisingWillShow -= OnShow;
                plugin.OnAdvertisingDidHide -= OnClose;
                plugin.OnAdvertisingClicked -= OnClick;
                plugin.OnAdvertisingFailedToLoad -= OnAdErr;
                plugin.OnAdvertisingNotAvailable -= OnReward;

                viewJob.Dispose();
                plugin.Dispose();
                plugin = null;
            }

            base.OnRemove();
        }

        #endregion
        #region Callback.

        private void HandleViewEvent(object sender, ViewEventArguments e)
        {
            switch (e.Action)
            {
                case ViewEventAction.Apply:
                {
                    // Apply grants the reward once the session count reaches the maximum, or else
                    // starts playback when the state is AVAILABLE; in any other state it does
                    // nothing. Example: with MaxVideosPerTime 2 and two counted views, Apply
                    // resets ViewsSession to 0, grants the reward and closes the ad view.
                    if (this.IsExceededReward())
                    {
                        this.UpdateViewedReward();
                        this.ResetView();
                    }
                    else
                    if (this.state.State == VideoAdState.StateId.AVAILABLE)
                    {
                        // Only AVAILABLE passes this check, so PREFETCHING stops a second Apply
                        // from starting another playback.
                        this.state.State = VideoAdState.StateId.PREFETCHING;
                        this.viewJob.Play();
                    }
                    break;
                }

                case ViewEventAction.Close:
                {
                    // Close releases the ad view and restarts the job, but the loaded state stays
                    // in memory.
                    this.ResetView();
                    break;
                }

                case ViewEventAction.Open:
                {
                    this.OpenView();
                    break;
                }
            }
        }

        private void HandleUpdateCallback(float deltaTime)
        {
            if (null != this.viewComponent)
            {
                // Once the interlock time has passed while the state is still EXCEEDED, OpenView
                // recomputes the state and so unlocks the ad view.
                if (this.CheckIfIntelockCompleted())
                {
                    if (this.state.State == VideoAdState.StateId.EXCEEDED)
                    {
                        this.OpenView();
                    }
                }
            }
        }
        #endregion
        #region Plugin callbacks.

        private void OnInit()
        {
            this.LogState(Res.jB);

            // Setup completion makes ads available only if the state is still INITIALIZING; in
            // EXCEEDED or REWARDING the job is not started.
            if (this.state.State == VideoAdState.StateId.INITIALIZING)
            {
                this.state.State = VideoAdState.StateId.AVAILABLE;
                this.viewJob.Start();
            }
        }

        private void OnInitErr()
        {
            this.LogState(Res.id);

            // The alert is owned by this mediator, and the state stays INITIALIZING.
            this.GetView().NotifyObservers(new UnityOpenPromptNotification(
                    new UnityPromptGenericAlertViewComponent(
                            this,
                            this.Facade,
                            Res.btU,
                            Res.bt9,
                            Res.Hog,
                            Res.Hoq,
                            Res.Gb),
                    this,
                    null));
        }

        private void OnShow()
        {
            this.LogState(Res.jD);

            this.state.State = VideoAdState.StateId.PLAYING;
        }

        private void OnClose()
        {
            this.LogState(Res.jF
                    + this.viewJob.State + Res.bkq + this.viewJob.PlayerProgress);

            // Only a hide while the job is PLAYING is handled; a hide in any other job state is
            // ignored.
            if (this.viewJob.State == VideoAdViewJob.StateId.PLAYING)
            {
                // A close with no played progress does not count as a view. The played percentage
                // adds up in the int RewardProgress.
                if (0 < this.viewJob.PlayerProgress)
                {
                    ++this.state.ViewsOverall;
                    ++this.state.ViewsSession;
                    // Example: plays with progress 100 and then 40 give RewardProgress 140 and add
                    // 2 to both view counters.
                    this.state.RewardProgress += this.viewJob.PlayerProgress;
                }

                // The updated counters are written to PlayerPrefs before the job restarts.
                this.ResetState(this.state);

                this.viewJob.Restart();

                // The job stays stopped only when the session limit is reached and the interlock
                // has also passed; in every other combination it starts again.
                if (!this.IsExceededReward()
                        || !this.CheckIfIntelockCompleted())
                {
                    this.viewJob.Start();
                }

                // UpdateState picks REWARDING, EXCEEDED, AVAILABLE or INITIALIZING from the new
                // counters.
                this.UpdateState();
            }
        }

        private void OnClick()
        {
            this.LogState(Res.jH);
        }

        private void OnAdErr()
        {
            this.LogState(Res.jf);

            // An error reported while the job is PLAYING is ignored; otherwise the job restarts,
            // the state is recomputed and an alert is shown.
            if (this.viewJob.State == VideoAdViewJob.StateId.PLAYING)
            {
                return;
            }

            this.viewJob.Restart();

            this.UpdateState();

            this.GetView().NotifyObservers(new UnityOpenPromptNotification(
                    new UnityPromptGenericAlertViewComponent(
                            this,
                            this.Facade,
                            Res.btU,
                            Res.bt9,
                            Res.Hog,
                            Res.Hoq,
                            Res.Gb),
                    this,
                    null));
        }

        private void OnReward()
        {
            this.LogState(Res.jG);

            // Handled like OnAdErr: ignored while PLAYING; otherwise the job restarts, the state
            // is recomputed and an alert is shown.
            if (this.viewJob.State == VideoAdViewJob.StateId.PLAYING)
            {
                return;
            }

            this.viewJob.Restart();

            this.UpdateState();

            this.GetView().NotifyObservers(new UnityOpenPromptNotification(
                    new UnityPromptGenericAlertViewComponent(
                            this,
                            this.Facade,
                            Res.btU,
                            Res.bt9,
                            Res.Hog,
                            Res.Hoq,
                            Res.Gb),
                    this,
                    null));
        }
        #endregion
        #region Helpers.

        /// <summary>
        /// A missing key and JSON that fails to deserialize both yield a fresh VideoAdState, so
        /// damaged stored data gives default counters instead of an exception.
        /// </summary>
        private VideoAdState GetState()
        {
            var json = UnityEngine.PlayerPrefs.GetString(this.keyState, string.Empty);

            if (string.IsNullOrEmpty(json))
            {
                return new VideoAdState();
            }

            try
            {
                return this.json.Deserialize<VideoAdState>(json);
            }
            catch (Exception)
            {
            }

            return new VideoAdState();
        }

        /// <summary>
        /// Any exception is swallowed; if Serialize fails, the previously stored string stays
        /// unchanged.
        /// </summary>
        private void ResetState(VideoAdState state)
        {
            try
            {
                var json = this.json.Serialize(state);

                UnityEngine.PlayerPrefs.SetString(this.keyState, json);
            }
            catch (Exception)
            {
            }
        }

        private void OpenView()
        {
            if (null == this.state)
            {
                this.state = this.GetState();
            }

            // UpdateState always assigns State, so the StateId held before this call never
            // survives it.
            this.UpdateState();

            // The plugin and its handlers are created once, but a new VideoAdViewJob is built on
            // every open that finds the state INITIALIZING.
            if (this.state.State == VideoAdState.StateId.INITIALIZING)
            {
                if (null == this.plugin)
                {
                    this.plugin = new UnityAdvertisementGan(this.publisherId);
                    this.plugin.OnAdvertisingSetupFinished += this.OnInit;
                    this.plugin.OnAdvertisingSetupFailed += this.OnInitErr;
                    this.plugin.OnAdvertisingWillShow += this.OnShow;
                    this.plugin.OnAdvertisingClicked += this.OnClick;
                    this.plugin.OnAdvertisingDidHide += this.OnClose;
                    this.plugin.OnAdvertisingFailedToLoad += this.OnAdErr;
                    this.plugin.OnAdvertisingNotAvailable += this.OnReward;
                }

                this.viewJob = new VideoAdViewJob(this.plugin);
            }

            if (null == this.viewComponent)
            {
                // ResetView disposes the ad view and sets it to null, so the next OpenView builds
                // a new one.
                this.viewComponent = new VideoAdViewComponent(this.Facade, this.asset, this.settings,this.state);
                this.viewComponent.OnEvent += this.HandleViewEvent;
            }

            this.updateHandlerCallbackHelper.Register();

            // Setup is requested only while the plugin exists and is not set up yet; OnInit or
            // OnInitErr then receives the result.
            if (null != this.plugin
                    && !this.plugin.IsSetup)
            {
                this.plugin.Setup();
            }
        }

        /// <summary>
        /// Releases only the ad view and the update callback, and restarts the job; the state and
        /// plugin stay for a later OpenView.
        /// </summary>
        private void ResetView()
        {
            this.updateHandlerCallbackHelper.Unregister();


            if (null != this.viewComponent)
            {
                this.viewComponent.Dispose();
                this.viewComponent = null;
            }

            if (null != this.viewJob)
            {
                this.viewJob.Restart();
            }
        }

        private void UpdateState()
        {
            // The order sets priority: a reached session limit gives REWARDING even while the
            // interlock runs, a running interlock then gives EXCEEDED, and plugin readiness picks
            // AVAILABLE or INITIALIZING. Example: ViewsSession 1 with the finish time still ahead
            // gives EXCEEDED.
            if (this.IsExceededReward())
            {
                this.state.State = VideoAdState.StateId.REWARDING;

                return;
            }

            if (!this.CheckIfIntelockCompleted())
            {
                this.state.State = VideoAdState.StateId.EXCEEDED;
                return;
            }

            if (null != this.plugin
                    && this.plugin.IsSetup)
            {
                this.state.State = VideoAdState.StateId.AVAILABLE;
            }
            else
            {
                this.state.State = VideoAdState.StateId.INITIALIZING;
            }
        }

        private void UpdateViewedReward()
        {
            // Zeroing the session count ends REWARDING, and the new finish time makes the
            // following UpdateState choose EXCEEDED until the interlock has passed.
            this.state.ViewsSession = 0;
            // With the default 45-second setting, DurationInterlockViews adds 450,000,000 ticks to
            // the time stamp.
            this.state.InterlockViewsFinishTime = base.Facade.ModelProxy.TimeStamp + this.settings.DurationInterlockViews;

            this.ResetState(this.state);

            // The notification carries the single reward definition looked up from
            // settings.RewardDefinitionId.
            this.GetController().SendNotification(new PlayerRewardsNotification
                {
                    RewardDefinitions = new [] {this.Facade.Definitions.Rewards.Get(this.settings.RewardDefinitionId) }
                });

            this.UpdateState();
        }

        private bool CheckIfContinueAvailable()
        {
            if (null == this.plugin || null == this.viewJob)
            {
                return false;
            }

            return !IsExceededReward()
                    && CheckIfIntelockCompleted()
                    && this.viewJob.State != VideoAdViewJob.StateId.PLAYING
                    && this.plugin.IsSetup;
        }

        private bool IsExceededReward()
        {
            // True once ViewsSession reaches MaxVideosPerTime; with the default of 2, counts of 2
            // and above are exceeded.
            return this.settings.MaxVideosPerTime <= this.state.ViewsSession;
        }

        private bool IsRewardRequired()
        {
            return this.settings.NeededVideosForReward <= this.state.ViewsSession;
        }

        private bool CheckIfIntelockCompleted()
        {
            // The comparison is inclusive, so the interlock counts as completed at the exact
            // finish time; a fresh state has a finish time of 0, which any non-negative time stamp
            // passes.
            return base.Facade.ModelProxy.TimeStamp >= this.state.InterlockViewsFinishTime;
        }

        private Int64 GetReloadTime()
        {
            return state.InterlockViewsFinishTime  - base.Facade.ModelProxy.TimeStamp;
        }

        #endregion
        #region Logging.

        private void LogState(string suffix)
        {
        }

        #endregion
    }
}
