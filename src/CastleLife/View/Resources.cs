// constant holder
namespace CastleLife.View
{
    public static class Resources
    {
        public const string MarketPlaceViewComponent = "MarketPlaceViewComponent";
        public const string UnityMarketPlaceMediatorAssetPath = "UnityMarketPlaceMediatorAssetPath";
        public const string UnityMarketPlaceMediatorInsufficientResources = "UnityMarketPlaceMediatorInsufficientResources";
        public const string UnityMarketPlaceMediatorInsufficientResourcesTextId = "UnityMarketPlaceMediatorInsufficientResourcesTextId";
        public const string UnityMarketPlaceMediatorOfferHoldersLoad = "UnityMarketPlaceMediatorOfferHoldersLoad";
        public const string UnityMarketPlaceMediatorOfferHoldersSave = "UnityMarketPlaceMediatorOfferHoldersSave";
        /// <summary>
        /// Not const: it is copied from Key.AssociatedRewards when Resources is first initialized,
        /// so it cannot be used in switch cases or attribute arguments.
        /// </summary>
        public static readonly string UnityMarketPlaceMediatorRewardsKey = global::Key.AssociatedRewards;
        public const string UnityMarketPlaceMediatorView = "UnityMarketPlaceMediatorView";
        /// <summary>
        /// Unlike the other members, its value is two bracket characters rather than its own name.
        /// </summary>
        public const string UnityMarketPlaceRefresh = "[]";
    }
}
