/*
 * Tracks one video ad cycle of an advertising plugin as a StateId, driven by calls to Start and
 * Play and by three plugin events. The constructor attaches the handlers and then calls Restart,
 * which resets the state and progress and calls plugin.Setup; Dispose detaches the same handlers.
 * Start begins prefetching only from UNSTARTED or FINISHED. Play either displays an ad at once or,
 * while prefetching, remembers the request so that OnPrefetchingFinished displays it.
 * PlayerProgress follows the plugin's tracked events in quarter steps and is zeroed when an ad
 * starts showing.
 */
namespace CastleLife.View
{
    using Life.Unity.Model;
    using System;
    using za;

    ///<summary>
    ///<para>a job for managing the controller interaction for the video ad logic</para>
    ///</summary>
    public class VideoAdViewJob : IDisposable
    {
        #region enums

        #region video ad states
        public enum StateId
        {
            UNSTARTED = 0,
            PREFETCHING = 1,
            READYTOPLAY = 2,
            PLAYING = 3,
            FINISHED = 4
        }
        #endregion

        #endregion

        #region properties

        private readonly UnityAdvertisementGan plugin;

        /// <summary>
        /// Changed only inside this class, by Restart, Start, Play and the plugin event handlers.
        /// </summary>
        public StateId State { get; private set; }

        /// <summary>
        /// Holds 0, 25, 50, 75 or 100; set by OnPlayerAction and zeroed by Restart and
        /// OnStartPlaying.
        /// </summary>
        public int PlayerProgress { get; private set; }
        #endregion

        #region monitoring 

        /// <summary>
        /// Set by Play during PREFETCHING and cleared only by Restart, so after it is set each
        /// later OnPrefetchingFinished also calls DisplayRandomAd until the next Restart.
        /// </summary>
        private bool playWhenPrefetchingFinished;

        /// <summary>
        /// Compared by value with the action string that OnPlayerAction receives; a match selects
        /// the matching percentage.
        /// </summary>
        private readonly string eventProgress25 = bhw.jH();
        private readonly string eventProgress50 = bhw.jh();
        private readonly string eventProgress75 = bhw.jI();
        private readonly string eventProgress100 = bhw.ji();

        #endregion

        #region init

        #region ctor
        public VideoAdViewJob(UnityAdvertisementGan plugin)
        {
            this.plugin = plugin;

            // register all required events
            plugin.OnAdvertisingWillShow += this.OnStartPlaying;
            plugin.OnAdvertisingEventTracked += this.OnPlayerAction;
            plugin.OnAdvertisingPrefetchingDidComplete += this.OnPrefetchingFinished;

            // Runs last, so plugin.Setup is called only after all three handlers are attached.
            this.Restart();
        }
        #endregion
        #endregion

        #region IDisposable
        public void Dispose()
        {
            this.plugin.OnAdvertisingWillShow -= this.OnStartPlaying;
            this.plugin.OnAdvertisingEventTracked -= this.OnPlayerAction;
            this.plugin.OnAdvertisingPrefetchingDidComplete -= this.OnPrefetchingFinished;
        }
        #endregion

        #region functions

        public void Restart()
        {
            this.State = StateId.UNSTARTED;
            this.PlayerProgress = 0;

            this.playWhenPrefetchingFinished = false;

            this.plugin.Setup();
        }

        #region player logic

        public void Start()
        {
            // In any other state the call is ignored, so a repeated Start does not begin a second
            // prefetch.
            if ((StateId.FINISHED == this.State) || (StateId.UNSTARTED == this.State))
            {
                this.State = StateId.PREFETCHING;

                this.plugin.PrefetchAdvertisements();
            }
        }

        /// <summary>
        /// start to display the custom ad window
        /// </summary>
        public void Play()
        {
            // Example: Play during PREFETCHING sets the flag; when the prefetch completes, the
            // state becomes READYTOPLAY and the ad is displayed.
            if (StateId.READYTOPLAY == this.State)
            {
                this.plugin.DisplayRandomAd();
            }
            else if (this.VideoCanPlay)
            {
                // Reached only from UNSTARTED or FINISHED; the ad is requested directly without
                // calling PrefetchAdvertisements.
                this.State = StateId.PREFETCHING;
                this.plugin.DisplayRandomAd();
            }
            else if (StateId.PREFETCHING == this.State)
            {
                // During PLAYING no branch matches and the call does nothing.
                this.playWhenPrefetchingFinished = true;
            }
        }

        #region helper

        /// <summary>
        /// in case we can schedule a video to play we should
        /// check this before starting to show an awaiting button
        /// ( because of the web service connection)
        /// </summary>
        public bool VideoCanPlay
        {
            get
            {
                return (StateId.UNSTARTED == this.State) || (StateId.FINISHED == this.State);
            }
        }

        #endregion

        #endregion

        #region Event handling



        private void OnPrefetchingFinished()
        {
            // Becomes READYTOPLAY even when the ad is displayed straight away; OnStartPlaying
            // moves it on to PLAYING.
            this.State = StateId.READYTOPLAY;

            if (this.playWhenPrefetchingFinished)
            {
                this.plugin.DisplayRandomAd();
            }
        }

        private void OnStartPlaying()
        {
            this.State = StateId.PLAYING;
            this.PlayerProgress = 0;
        }

        /// <summary>
        /// Any other action string leaves PlayerProgress unchanged.
        /// </summary>
        private void OnPlayerAction(string action)
        {
            if (this.eventProgress25 == action)
            {
                this.PlayerProgress = 25;
            }
            else if (this.eventProgress50 == action)
            {
                this.PlayerProgress = 50;
            }
            else if (this.eventProgress75 == action)
            {
                this.PlayerProgress = 75;
            }
            else if (this.eventProgress100 == action)
            {
                this.PlayerProgress = 100;
            }
        }
        #endregion

        #endregion
    }
}
