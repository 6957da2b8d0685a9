// constant holder
namespace Life.Unity.View
{
    /// <summary>
    /// Each value equals its own name. ON_FINISHED and ON_GENERATE_RANDOM_PATH_OF_SIZE are also the
    /// values of ViewCustomDataKey's two constants, so changing them changes those keys too.
    /// </summary>
    public static class CachedStrings
    {
        public const string ANIMATION_JOY = "ANIMATION_JOY";
        public const string ANIMATION_SAD = "ANIMATION_SAD";
        public const string ANIMATION_WALK = "ANIMATION_WALK";
        public const string ATTENTION = "ATTENTION";
        public const string MOUSESCROLLWHEEL = "MOUSESCROLLWHEEL";
        public const string ON_FINISHED = "ON_FINISHED";
        public const string ON_GENERATE_RANDOM_PATH_OF_SIZE = "ON_GENERATE_RANDOM_PATH_OF_SIZE";
        public const string ON_MOVE = "ON_MOVE";
        public const string SUFFIX_ANIMATION_START_WALKING = "SUFFIX_ANIMATION_START_WALKING";
        public const string SUFFIX_ANIMATION_STOP_WALKING = "SUFFIX_ANIMATION_STOP_WALKING";
    }
}
