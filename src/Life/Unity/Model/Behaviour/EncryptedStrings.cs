// hidden string table: every member returns its own name as an opaque key
namespace Life.Unity.Model.Behaviour
{
    public static class EncryptedStrings
    {
        public static string RewardedDataKey() { return "RewardedDataKey"; }
    }
}
