// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Convert holds icon names equal to their member names, with suffixed variants beside a base
    /// name, as with Production, ProductionMonster and ProductionPlant.
    /// </summary>
    public static class GfxInGameIconName
    {
        public static class Convert
        {
            public const string CurrentOffers = "CurrentOffers";
            public const string CurrentOffersMonster = "CurrentOffersMonster";
            public const string Focused = "Focused";
            public const string Production = "Production";
            public const string ProductionMonster = "ProductionMonster";
            public const string ProductionPlant = "ProductionPlant";
            public const string UpgradeOffer = "UpgradeOffer";
        }
    }
}
