// constant holder
namespace Life.Unity.Model.Behaviour
{
    public static class StringResources
    {
        public static string OneShotItemIconId() { return "OneShotItemIconId"; }
        /// <summary>
        /// This is the only member that does not return a literal; its text comes from
        /// EncryptedStrings on every call.
        /// </summary>
        public static string RewardedDataKey() { return EncryptedStrings.RewardedDataKey(); }
        public static string RewardIconId() { return "RewardIconId"; }
    }
}
