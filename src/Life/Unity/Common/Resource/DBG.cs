// constant holder
namespace Life.Unity.Common.Resource
{
    public static class DBG
    {
        /// <summary>
        /// The value equals its name, and being const it is inlined into each caller.
        /// </summary>
        public const string ASSET = "ASSET";
    }
}
