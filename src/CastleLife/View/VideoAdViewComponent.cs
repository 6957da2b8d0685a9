namespace CastleLife.View
{
    using Common.Mvc;
    using Life.Model;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using Life.Unity.View;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using za;
    using GameView = ApplicationViewMonoBehaviour.DialogueCinemaOverviewBase;

    /// <summary>
    /// Shows the video ad dialog and keeps its visible window in step with the video ad state; it
    /// must be disposed so the state stops calling back into it.
    /// </summary>
    public sealed class VideoAdViewComponent : UnityUIViewComponentBase
    {
        #region fields 

        private GameView dialogue;
        private VideoAdState state;
        private VideoAdSettings settings;
        private Dictionary<VideoAdState.StateId, GameObject> windowByState;

        #endregion

        #region init

        ///<summary>
        /// initializes a new instance of the <see cref="VideoAdViewComponent"/> class.
        ///</summary>
        public VideoAdViewComponent(UnityViewProxy proxy, string uiName, VideoAdSettings settings, VideoAdState state)
            : base(proxy)
        {
            this.state = state;
            this.settings = settings;
            // Registered before Setup so no state change is lost, but StateChanged ignores changes
            // until the dialogue reference exists.
            this.state.StateChanged += StateChanged;
            this.LoadAsset(uiName);
        }

        #endregion

        #region IDisposable

        ///<summary>
        ///<para>call the dispose of the base class</para>
        ///</summary>
        public override void Dispose()
        {
            // Without this the state keeps a reference to this component and calls StateChanged
            // after the dialog is gone.
            this.state.StateChanged -= StateChanged;

            base.Dispose();
        }

        #endregion

        #region event

        /// <summary>
        /// the video ad state changed
        /// </summary>
        /// <param name="state"></param>
        private void StateChanged(VideoAdState state)
        {
            // State changes can arrive before Setup has found the dialogue; those are dropped and
            // SetupWindow later shows the window for the current state.
            if (null == this.dialogue)
                return;

            // The window is picked from this.state.State, not from the id passed in, so both give the
            // same result only while they refer to the same state object.
            this.ActivateWindow(state.State);
        }

        #endregion

        #region support functions

        /// <summary>
        /// activates the resulting dialog window
        /// </summary>
        /// <param name="id"></param>
        private void ActivateWindow(VideoAdState.StateId id)
        {
            // The map is built lazily because the window objects are only known after the dialogue
            // is found; every state id read by ActivateWindow must have an entry or the lookup
            // throws.
            if (null == this.windowByState)
            {
                this.windowByState = new Dictionary<VideoAdState.StateId, GameObject>();
                // Several states share a window: playing, initializing and prefetching all show
                // the waiting window, and unknown falls back to the available window.
                this.windowByState.Add(VideoAdState.StateId.EXCEEDED, this.dialogue.WindowExeeded);
                this.windowByState.Add(VideoAdState.StateId.PLAYING, this.dialogue.WindowWaiting);
                this.windowByState.Add(VideoAdState.StateId.INITIALIZING, this.dialogue.WindowWaiting);
                this.windowByState.Add(VideoAdState.StateId.PREFETCHING, this.dialogue.WindowWaiting);
                this.windowByState.Add(VideoAdState.StateId.AVAILABLE, this.dialogue.WindowAvailable);
                this.windowByState.Add(VideoAdState.StateId.REWARDING, this.dialogue.WindowReward);
                this.windowByState.Add(VideoAdState.StateId.UNKNOWN, this.dialogue.WindowAvailable);
            }

            // this comparison is needed to interrupt the endless loop in the dialogue window show dismiss behaviour
            if (this.dialogue.ActiveWindow != this.windowByState[this.state.State])
                this.dialogue.ShowWindow(this.windowByState[this.state.State]);
        }
        #endregion


        #region support functions

        ///<summary>
        ///<para>inplement here the special setup additions for your component after callinng the super class</para>
        ///</summary>
        protected override void OnLoadComplete()
        {
            // do not show the dialog until we completed the setup of the data
            this.SetActive(false);
            // Set together with Active = false so the dialog stays hidden until SetupWindow turns
            // it on after loading.
            this.DisableActiveContextCheck = true;

            //  Setup the active tabs 
            this.dialogue = this.DisplayElement.GetComponentInWindowGameObject<GameView>(false) as GameView;

            // we only need the number of counter items for the display since the reward is nevery changing
            this.dialogue.I18nPlaceholders.Set(bhw.Mn(), this.ToI18nPlaceholder(StateText));
            // Each placeholder is resolved through a callback, so the text reflects the state and
            // settings at the time it is drawn, not at registration.
            this.dialogue.I18nPlaceholders.Set(bhw.XY(), this.ToI18nPlaceholder(RewardText));
            this.dialogue.I18nPlaceholders.Set(bhw.Xy(), this.ToI18nPlaceholder(AvailableText));

            // in order to set up the window we need to wait until it is loaded
            this.DisplayElement.Content.OnLoadComplete += this.SetupWindow;

            // The load-complete handler must be attached before Load, otherwise a load that
            // completes at once would never trigger SetupWindow.
            this.DisplayElement.Content.Load(this.Facade);


            base.OnLoadComplete();
        }

        private void SetupWindow(object sender, EventArgs e)
        {
            // Unsubscribed first so a later load of the same handler does not run the window setup
            // again.
            this.DisplayElement.Content.OnLoadComplete -= this.SetupWindow;

            this.ActivateWindow(this.state.State);

            // Showing the dialog only after the window is chosen avoids a frame with the wrong
            // window visible.
            this.SetActive(true);
        }

        #endregion

        #region localization

        private object StateText(object arg)
        {
            return this.state.ViewsSession;
        }

        private object RewardText(object arg)
        {
            return this.settings.NeededVideosForReward;
        }

        private object AvailableText(object arg)
        {
            // Until is compared with the data storage clock in ticks; for example 600,000,000
            // ticks left gives 60 seconds. A past Until gives a negative count.
            long time = ((ViewProxy)this.Facade).ModelProxy.TimeStamp;
            // The cast to int truncates fractional seconds.
            return UnityUIHelper.GetTimeString((int)new TimeSpan(this.state.InterlockViewsFinishTime - time).TotalSeconds);
        }
        #endregion
    }
}
