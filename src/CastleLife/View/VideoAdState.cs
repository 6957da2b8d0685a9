#region Usings.

using Common.Serialization;

#endregion
namespace CastleLife.View
{
    /// <inheritdoc />
    public sealed class VideoAdState
    {
        #region Events.
        
        private System.Action<VideoAdState> StateChangedEvent;

        #endregion
        #region Enumerations.

        /// <summary>
        /// Enumerates the possible states.
        /// </summary>
        public enum StateId
        {
            /// <summary>
            /// Invalid.
            /// </summary>
            UNKNOWN = -1,

            /// <summary>
            /// The component is initializing.
            /// </summary>
            INITIALIZING,

            /// <summary>
            /// The component is available and fetching is not yet caused.
            /// </summary>
            AVAILABLE,

            /// <summary>
            /// The component did load an advertisement.
            /// </summary>
            PREFETCHING,

            /// <summary>
            /// The component is actively displaying an advertisement.
            /// </summary>
            PLAYING,

            /// <summary>
            /// The interlock channel of advertisements did finish to show.
            /// </summary>
            EXCEEDED,

            /// <summary>
            /// A reward access was triggered, which generates the reward.
            /// </summary>
            REWARDING
        }

        #endregion
        #region Fields.
        
        /// <summary>
        /// These short names are the keys of the saved JSON. Renaming them loses the state saved
        /// under the old names.
        /// </summary>
        [Property(PropertyName = "vo")]
        private int viewsOverall;

        [Property(PropertyName = "vs")]
        private int viewsSession;

        [Property(PropertyName = "rp")]
        private int rewardProgress;

        [Property(PropertyName = "ivft")]
        private long interlockViewsFinishTime;

        /// <summary>
        /// This field has no property name, so unlike the counters above it is not stored under a
        /// short key.
        /// </summary>
        private StateId state;

        #endregion
        #region Public methods.

        /// <summary>
        /// Adds or removes a listener for state changes.
        /// </summary>
        public event System.Action<VideoAdState> StateChanged
        {
            add
            {
                this.StateChangedEvent += value;
            }

            remove
            {
                this.StateChangedEvent -= value;
            }
        }

        #endregion
        #region Properties.

        /// <summary>
        /// Gets or sets the number of total showed videos.
        /// </summary>
        public int ViewsOverall
        {
            get
            {
                return this.viewsOverall;
            }

            set
            {
                this.viewsOverall = value;
                // Every setter notifies listeners, even when the value is unchanged. Changing
                // several fields therefore fires once per field.
                this.Dispatch();
            }
        }

        /// <summary>
        /// Gets or sets the number of total showed videos per session.
        /// </summary>
        public int ViewsSession
        {
            get
            {
                return this.viewsSession;
            }

            set
            {
                this.viewsSession = value;
                this.Dispatch();
            }
        }

        /// <summary>
        /// Gets or sets the progress related to the reward.
        /// </summary>
        public int RewardProgress
        {
            get
            {
                return this.rewardProgress;
            }

            set
            {
                this.rewardProgress = value;
                this.Dispatch();
            }
        }

        /// <summary>
        /// Gets or sets the last time stamp that defined the begin of an active interlock restriction.
        /// </summary>
        public System.Int64 InterlockViewsFinishTime
        {
            get
            {
                return this.interlockViewsFinishTime;
            }
            set
            {
                this.interlockViewsFinishTime = value;
                this.Dispatch();
            }
        }

        /// <summary>
        /// Gets or sets the current ad state.
        /// </summary>
        public StateId State
        {
            get
            {
                return this.state;
            }

            set
            {
                this.state = value;
                this.Dispatch();
            }
        }

        #endregion
        #region Helpers.

        /// <summary>
        /// Dispatches the validation event.
        /// </summary>
        private void Dispatch()
        {
            // With no listeners, changes are simply stored.
            if (null != StateChangedEvent)
            {
                StateChangedEvent(this);
            }
        }

        #endregion
    }
}
