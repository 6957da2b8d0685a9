/*
 * Fixed rewarded-video settings: the interlock length in ticks, two video count limits and the
 * reward definition id.
 */
#region Usings.


#endregion
namespace CastleLife.View
{
    /// <summary>
    /// The video ad settings.
    /// </summary>
    public class VideoAdSettings
    {
        #region Fields.

        public readonly long DurationInterlockViews = System.TimeSpan.FromSeconds(45.0).Ticks;

        public readonly int NeededVideosForReward = 2;

        public readonly int MaxVideosPerTime = 2;

        public readonly uint RewardDefinitionId = 8082;

        #endregion
    }
}
