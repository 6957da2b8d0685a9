// constant holder
namespace Life.Unity.Common
{
    public static class Values
    {
        /// <summary>
        /// The value equals its name and is inlined into callers at compile time.
        /// </summary>
        public const string ASSETBUNDLES_PREFIX = "ASSETBUNDLES_PREFIX";
    }
}
