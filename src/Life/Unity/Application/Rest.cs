// constant holder
namespace Life.Unity.Application
{
    public static class Rest
    {
        /// <summary>
        /// A compile-time true, so any branch on it is fixed when the callers are compiled.
        /// </summary>
        public const bool UseRelease = true;
    }
}
