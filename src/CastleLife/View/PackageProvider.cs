// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Keys here are compile-time strings equal to their member names; ButtonBackup has the same
    /// value as Constants.ButtonBackup, so the two cannot be told apart by value.
    /// </summary>
    public static class PackageProvider
    {
        public const string ButtonActivateCode = "ButtonActivateCode";
        public const string ButtonBackup = "ButtonBackup";
        public const string ButtonCancel = "ButtonCancel";
        public const string ButtonGetCode = "ButtonGetCode";
        public const string ButtonHelp = "ButtonHelp";
        public const string ButtonVisitStore = "ButtonVisitStore";
        public const string Code = "Code";
        public const string DialogueAssetRoot = "DialogueAssetRoot";
        public const string DialoguePrompt = "DialoguePrompt";
        public const string HelpMailMessage = "HelpMailMessage";
        public const string HelpMailTitle = "HelpMailTitle";
        public const string OverlayName = "OverlayName";
        public const string Platform = "Platform";
        public const string Result = "Result";
        public const string ShopMarket = "ShopMarket";
        public const string ShopMarketId = "ShopMarketId";
        public const string ShopOfferId = "ShopOfferId";
        public const string ShopResource = "ShopResource";
        public const string ShopResourceCategory = "ShopResourceCategory";
        public const string ShopWatchId = "ShopWatchId";
        public const string Status = "Status";
        /// <summary>
        /// The TARGET_ keys are upper-case while the rest are Pascal case; TARGET_OFFER and
        /// TARGET_OFFERS differ only by a trailing S, so a typo yields the other key with no error.
        /// </summary>
        public const string TARGET_MARKET = "TARGET_MARKET";
        public const string TARGET_OFFER = "TARGET_OFFER";
        public const string TARGET_OFFERS = "TARGET_OFFERS";
        public const string TARGET_RESOURCE = "TARGET_RESOURCE";
        /// <summary>
        /// Unknown is a key like the others, a string equal to its name.
        /// </summary>
        public const string Unknown = "Unknown";
    }
}
