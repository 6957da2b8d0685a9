// constant holder
namespace Life.Unity.Application
{
    public static class I18nValueKey
    {
        /// <summary>
        /// Each value equals its name, so the constant and a literal of the same text can be
        /// swapped for each other.
        /// </summary>
        public const string ApplicationLabel = "ApplicationLabel";
        public const string VersionCode = "VersionCode";
        public const string VersionName = "VersionName";
    }
}
