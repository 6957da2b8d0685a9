// constant holder
namespace Life.Unity.View
{
    public static class ViewCustomDataKey
    {
        /// <summary>
        /// Const aliases: each takes the value of a CachedStrings constant at compile time, so the
        /// two names always hold equal text.
        /// </summary>
        public const string CIT_REP_DATA_BEHAVIOUR_FINISHED_EVENT = CachedStrings.ON_FINISHED;
        public const string CIT_REP_DATA_RANDOM_PATH_EVENT = CachedStrings.ON_GENERATE_RANDOM_PATH_OF_SIZE;
    }
}
