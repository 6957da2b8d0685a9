// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Every value is identical to its member name, so nameof(SmartFoxKeys.ResourceTypeWheat) and
    /// SmartFoxKeys.ResourceTypeWheat give the same string. Members are listed alphabetically
    /// rather than grouped by meaning.
    /// </summary>
    public static class SmartFoxKeys
    {
        /// <summary>
        /// Asset name keys cover three ornament kinds: flower, path and tree.
        /// </summary>
        public const string ItemAssetNameOrnamentFlower = "ItemAssetNameOrnamentFlower";
        public const string ItemAssetNameOrnamentPath = "ItemAssetNameOrnamentPath";
        public const string ItemAssetNameOrnamentTree = "ItemAssetNameOrnamentTree";
        /// <summary>
        /// The offer categories are three keys sharing the OfferCategory prefix, so a prefix test
        /// on OfferCategory matches exactly these three.
        /// </summary>
        public const string OfferCategoryCash = "OfferCategoryCash";
        public const string OfferCategoryHomeResources = "OfferCategoryHomeResources";
        public const string OfferCategoryMarket = "OfferCategoryMarket";
        /// <summary>
        /// Eleven variant type keys share the OfferedItemVariantType prefix, from AccessoryPack to
        /// Treasure. NpcUpgrade and NpcUpgradePackage are separate values, but one name starts with
        /// the other, so a prefix test on OfferedItemVariantTypeNpcUpgrade matches both.
        /// </summary>
        public const string OfferedItemVariantTypeAccessoryPack = "OfferedItemVariantTypeAccessoryPack";
        public const string OfferedItemVariantTypeIdlePatch = "OfferedItemVariantTypeIdlePatch";
        public const string OfferedItemVariantTypeLandPackage = "OfferedItemVariantTypeLandPackage";
        public const string OfferedItemVariantTypeNpcUpgrade = "OfferedItemVariantTypeNpcUpgrade";
        public const string OfferedItemVariantTypeNpcUpgradePackage = "OfferedItemVariantTypeNpcUpgradePackage";
        public const string OfferedItemVariantTypeOrnamentFlower = "OfferedItemVariantTypeOrnamentFlower";
        public const string OfferedItemVariantTypeOrnamentPath = "OfferedItemVariantTypeOrnamentPath";
        public const string OfferedItemVariantTypeRecipe = "OfferedItemVariantTypeRecipe";
        public const string OfferedItemVariantTypeResource = "OfferedItemVariantTypeResource";
        public const string OfferedItemVariantTypeTileObject = "OfferedItemVariantTypeTileObject";
        public const string OfferedItemVariantTypeTreasure = "OfferedItemVariantTypeTreasure";
        /// <summary>
        /// ResourceType keys form pairs: each of the eighteen base resources, Cash through
        /// WoodTrunk, has a matching ResourceTypeLocalized key, as with ResourceTypeWheat and
        /// ResourceTypeLocalizedWheat.
        /// </summary>
        public const string ResourceTypeCash = "ResourceTypeCash";
        public const string ResourceTypeClearWater = "ResourceTypeClearWater";
        public const string ResourceTypeCustom01 = "ResourceTypeCustom01";
        /// <summary>
        /// Only Custom01, Lifetime and Time also have a Unit key; no other resource has a
        /// ResourceType Unit constant.
        /// </summary>
        public const string ResourceTypeCustom01Unit = "ResourceTypeCustom01Unit";
        public const string ResourceTypeDough = "ResourceTypeDough";
        public const string ResourceTypeFlour = "ResourceTypeFlour";
        public const string ResourceTypeGrind = "ResourceTypeGrind";
        public const string ResourceTypeIronBlock = "ResourceTypeIronBlock";
        public const string ResourceTypeIronPlate = "ResourceTypeIronPlate";
        public const string ResourceTypeLicense = "ResourceTypeLicense";
        public const string ResourceTypeLifetime = "ResourceTypeLifetime";
        public const string ResourceTypeLifetimeUnit = "ResourceTypeLifetimeUnit";
        /// <summary>
        /// The Localized keys appear after LifetimeUnit and before Stone because they share the
        /// ResourceTypeLocalized prefix; a prefix test on ResourceType therefore also matches every
        /// Localized and Unit key.
        /// </summary>
        public const string ResourceTypeLocalizedCash = "ResourceTypeLocalizedCash";
        public const string ResourceTypeLocalizedClearWater = "ResourceTypeLocalizedClearWater";
        public const string ResourceTypeLocalizedCustom01 = "ResourceTypeLocalizedCustom01";
        public const string ResourceTypeLocalizedDough = "ResourceTypeLocalizedDough";
        public const string ResourceTypeLocalizedFlour = "ResourceTypeLocalizedFlour";
        public const string ResourceTypeLocalizedGrind = "ResourceTypeLocalizedGrind";
        public const string ResourceTypeLocalizedIronBlock = "ResourceTypeLocalizedIronBlock";
        public const string ResourceTypeLocalizedIronPlate = "ResourceTypeLocalizedIronPlate";
        public const string ResourceTypeLocalizedLicense = "ResourceTypeLocalizedLicense";
        public const string ResourceTypeLocalizedLifetime = "ResourceTypeLocalizedLifetime";
        public const string ResourceTypeLocalizedStone = "ResourceTypeLocalizedStone";
        public const string ResourceTypeLocalizedStoneBlock = "ResourceTypeLocalizedStoneBlock";
        public const string ResourceTypeLocalizedStoneGravel = "ResourceTypeLocalizedStoneGravel";
        public const string ResourceTypeLocalizedTime = "ResourceTypeLocalizedTime";
        public const string ResourceTypeLocalizedWater = "ResourceTypeLocalizedWater";
        public const string ResourceTypeLocalizedWheat = "ResourceTypeLocalizedWheat";
        public const string ResourceTypeLocalizedWoodPlank = "ResourceTypeLocalizedWoodPlank";
        public const string ResourceTypeLocalizedWoodTrunk = "ResourceTypeLocalizedWoodTrunk";
        /// <summary>
        /// Stone, StoneBlock and StoneGravel are three distinct keys, but the last two start with
        /// ResourceTypeStone, so a prefix test on ResourceTypeStone matches all three.
        /// </summary>
        public const string ResourceTypeStone = "ResourceTypeStone";
        public const string ResourceTypeStoneBlock = "ResourceTypeStoneBlock";
        public const string ResourceTypeStoneGravel = "ResourceTypeStoneGravel";
        /// <summary>
        /// Time and TimeUnit likewise share a prefix, as do Lifetime and LifetimeUnit, and Custom01
        /// and Custom01Unit.
        /// </summary>
        public const string ResourceTypeTime = "ResourceTypeTime";
        public const string ResourceTypeTimeUnit = "ResourceTypeTimeUnit";
        public const string ResourceTypeWater = "ResourceTypeWater";
        public const string ResourceTypeWheat = "ResourceTypeWheat";
        public const string ResourceTypeWoodPlank = "ResourceTypeWoodPlank";
        public const string ResourceTypeWoodTrunk = "ResourceTypeWoodTrunk";
    }
}
