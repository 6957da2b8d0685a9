// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Top-level keys and nested groups are compile-time strings equal to their member names;
    /// ViewProxyLabel is the only computed entry.
    /// </summary>
    public static class Constants
    {
        public const string BirdsAddress = "BirdsAddress";
        public const string BirdSpotNamePrefix = "BirdSpotNamePrefix";
        public const string ButtonBackup = "ButtonBackup";
        public const string ButtonOk = "ButtonOk";
        public const string ButtonOpen = "ButtonOpen";
        public const string ButtonShare = "ButtonShare";
        public const string ErrorKey = "ErrorKey";
        public const string LBody = "LBody";
        public const string LCodeArgname = "LCodeArgname";
        public const string LTitle = "LTitle";
        public const string StatusKey = "StatusKey";
        public static class Animations
        {
            public const string BuyAnimationTrigger = "BuyAnimationTrigger";
            public const string SplashAnimation = "SplashAnimation";
        }
        /// <summary>
        /// Both fortune wheel states are strings equal to their names.
        /// </summary>
        public static class AnimatorState
        {
            public const string FortuneWheelCollectRewards = "FortuneWheelCollectRewards";
            public const string FortuneWheelShowRewards = "FortuneWheelShowRewards";
        }
        public static class Global
        {
            public const string PlusPrefix = "PlusPrefix";
        }
        public static class ViewCustomData
        {
            /// <summary>
            /// Unlike the const members, this is read once when ViewCustomData is first
            /// initialized. It therefore cannot appear in switch cases or attribute arguments, and
            /// an exception from the call surfaces as a TypeInitializationException on first
            /// access.
            /// </summary>
            public static readonly string ViewProxyLabel = global::za.bhw.Hp();
        }
    }
}
