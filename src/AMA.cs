// hidden string table: every member returns its own name (its path in the table) as an opaque key (a format: followed by the items the code fills)
public static class AMA
{
    /// <summary>
    /// Core holds only the Release group; its one key shows the nesting scheme, where each nested
    /// class adds one dot-separated segment to the value.
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// EVER is the only release key and, like every key here, a compile-time const, so its text
        /// is built into each caller that uses it.
        /// </summary>
        public static class Release { public const string EVER = "Core.Release.EVER"; }
    }
    /// <summary>
    /// LOCALE has a single key, and its upper-case group name is kept as is in the value prefix
    /// LOCALE.
    /// </summary>
    public static class LOCALE { public const string TUNISIA = "LOCALE.TUNISIA"; }
    /// <summary>
    /// Two message keys whose names mark an argument slot with _0_, though neither value contains a
    /// {0} placeholder.
    /// </summary>
    public static class LocaleAnalytics
    {
        /// <summary>
        /// string.Format on this key with a product id returns the key unchanged, because the value
        /// has no placeholder and extra arguments are ignored; formatting it with Card1 still
        /// yields LocaleAnalytics.GA_OnPurchaseAnalytics_CouldNotFoundPriceForProductId_0_.
        /// </summary>
        public const string GA_OnPurchaseAnalytics_CouldNotFoundPriceForProductId_0_ = "LocaleAnalytics.GA_OnPurchaseAnalytics_CouldNotFoundPriceForProductId_0_";
        /// <summary>
        /// Shares the GA_OnPurchaseAnalytics_ prefix with the key above, so a prefix test on it
        /// matches both keys.
        /// </summary>
        public const string GA_OnPurchaseAnalytics_CouldNotMapProductId_0_ToAdjustIo = "LocaleAnalytics.GA_OnPurchaseAnalytics_CouldNotMapProductId_0_ToAdjustIo";
    }
    /// <summary>
    /// Purchase holds three kinds of key: ADJUST_IO_EVENT_TOKEN_ constants, one key with a {0} slot
    /// plus the currency key, and nested classes that each carry one ProductIdentifier key. Every
    /// value starts with Purchase., so a prefix test separates them from the other groups' keys.
    /// </summary>
    public static class Purchase
    {
        /// <summary>
        /// Each token key is Purchase.ADJUST_IO_EVENT_TOKEN_ plus a suffix, and every suffix
        /// appears once, so no two tokens share a value.
        /// </summary>
        public const string ADJUST_IO_EVENT_TOKEN_Card1 = "Purchase.ADJUST_IO_EVENT_TOKEN_Card1";
        public const string ADJUST_IO_EVENT_TOKEN_Card2 = "Purchase.ADJUST_IO_EVENT_TOKEN_Card2";
        public const string ADJUST_IO_EVENT_TOKEN_FoodPackage = "Purchase.ADJUST_IO_EVENT_TOKEN_FoodPackage";
        public const string ADJUST_IO_EVENT_TOKEN_GoldBagBig = "Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagBig";
        public const string ADJUST_IO_EVENT_TOKEN_GoldBagHuge = "Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagHuge";
        public const string ADJUST_IO_EVENT_TOKEN_GoldBagMedium = "Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagMedium";
        public const string ADJUST_IO_EVENT_TOKEN_GoldBagSmall = "Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagSmall";
        /// <summary>
        /// Token keys are listed in ordinal text order of their suffix, so Guarantee10 precedes
        /// Guarantee100 and Guarantee1400 precedes Guarantee15; the listing order does not follow
        /// the numbers.
        /// </summary>
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee10 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee10";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee100 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee100";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee130 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee130";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee1400 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee1400";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee15 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee15";
        /// <summary>
        /// Guarantee15Order is a key of its own, distinct from Guarantee15 by its Order suffix, and
        /// the same holds for Guarantee40Order and Guarantee50Gold.
        /// </summary>
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee15Order = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee15Order";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee170 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee170";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee1950 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee1950";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee20 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee20";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee2000 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee2000";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee2800 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee2800";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee30 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee30";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee300 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee300";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee40 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee40";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee400 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee400";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee4000 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee4000";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee40Order = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee40Order";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee460 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee460";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee5 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee5";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee50 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee50";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee50Gold = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee50Gold";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee80 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee80";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee800 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee800";
        public const string ADJUST_IO_EVENT_TOKEN_Guarantee960 = "Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee960";
        public const string ADJUST_IO_EVENT_TOKEN_HeroCard = "Purchase.ADJUST_IO_EVENT_TOKEN_HeroCard";
        public const string ADJUST_IO_EVENT_TOKEN_LegendaryCard = "Purchase.ADJUST_IO_EVENT_TOKEN_LegendaryCard";
        public const string ADJUST_IO_EVENT_TOKEN_QualityCard = "Purchase.ADJUST_IO_EVENT_TOKEN_QualityCard";
        public const string ADJUST_IO_EVENT_TOKEN_RecoveryPackage = "Purchase.ADJUST_IO_EVENT_TOKEN_RecoveryPackage";
        public const string ADJUST_IO_EVENT_TOKEN_SkillCard = "Purchase.ADJUST_IO_EVENT_TOKEN_SkillCard";
        public const string ADJUST_IO_EVENT_TOKEN_SoldierPackage = "Purchase.ADJUST_IO_EVENT_TOKEN_SoldierPackage";
        public const string ADJUST_IO_EVENT_TOKEN_StandardResources = "Purchase.ADJUST_IO_EVENT_TOKEN_StandardResources";
        /// <summary>
        /// The only key here with a {0} slot: string.Format with this key and Card1 gives
        /// Purchase.GA_successGA_PURCHASE_PRODUCTCard1, with no separator, so the argument is
        /// joined straight onto the key.
        /// </summary>
        public const string GA_successGA_PURCHASE_PRODUCT = "Purchase.GA_successGA_PURCHASE_PRODUCT{0}";
        /// <summary>
        /// A Purchase key, distinct from LOCALE.TUNISIA despite the related names.
        /// </summary>
        public const string TUNISIAN_DINAR = "Purchase.TUNISIAN_DINAR";
        /// <summary>
        /// Each nested class holds one ProductIdentifier const with the product name in the middle
        /// of the value, as in Purchase.BoyGuarantee15.ProductIdentifier, so the class name is
        /// needed to reach it.
        /// </summary>
        public static class BoyGuarantee15 { public const string ProductIdentifier = "Purchase.BoyGuarantee15.ProductIdentifier"; }
        public static class BoyGuarantee2000 { public const string ProductIdentifier = "Purchase.BoyGuarantee2000.ProductIdentifier"; }
        public static class BoyGuarantee300 { public const string ProductIdentifier = "Purchase.BoyGuarantee300.ProductIdentifier"; }
        public static class BoyGuarantee40 { public const string ProductIdentifier = "Purchase.BoyGuarantee40.ProductIdentifier"; }
        public static class BoyGuarantee4000 { public const string ProductIdentifier = "Purchase.BoyGuarantee4000.ProductIdentifier"; }
        public static class BoyGuarantee800 { public const string ProductIdentifier = "Purchase.BoyGuarantee800.ProductIdentifier"; }
        /// <summary>
        /// Card1 and Card2 appear both as token keys and as nested classes; the class values end in
        /// .ProductIdentifier, so a product key never equals a token key.
        /// </summary>
        public static class Card1 { public const string ProductIdentifier = "Purchase.Card1.ProductIdentifier"; }
        public static class Card2 { public const string ProductIdentifier = "Purchase.Card2.ProductIdentifier"; }
        /// <summary>
        /// The four CardPrevious classes differ only in their last name part: Boy, Commander, King
        /// and Quality.
        /// </summary>
        public static class CardPreviousBoy { public const string ProductIdentifier = "Purchase.CardPreviousBoy.ProductIdentifier"; }
        public static class CardPreviousCommander { public const string ProductIdentifier = "Purchase.CardPreviousCommander.ProductIdentifier"; }
        public static class CardPreviousKing { public const string ProductIdentifier = "Purchase.CardPreviousKing.ProductIdentifier"; }
        public static class CardPreviousQuality { public const string ProductIdentifier = "Purchase.CardPreviousQuality.ProductIdentifier"; }
        /// <summary>
        /// Guarantee product classes put a prefix (Boy, Gold, King or Order) before the number; the
        /// token keys above carry none.
        /// </summary>
        public static class GoldGuarantee170 { public const string ProductIdentifier = "Purchase.GoldGuarantee170.ProductIdentifier"; }
        public static class GoldGuarantee1950 { public const string ProductIdentifier = "Purchase.GoldGuarantee1950.ProductIdentifier"; }
        public static class GoldGuarantee20 { public const string ProductIdentifier = "Purchase.GoldGuarantee20.ProductIdentifier"; }
        public static class GoldGuarantee460 { public const string ProductIdentifier = "Purchase.GoldGuarantee460.ProductIdentifier"; }
        public static class GoldGuarantee50 { public const string ProductIdentifier = "Purchase.GoldGuarantee50.ProductIdentifier"; }
        public static class GoldGuarantee960 { public const string ProductIdentifier = "Purchase.GoldGuarantee960.ProductIdentifier"; }
        public static class KingGuarantee10 { public const string ProductIdentifier = "Purchase.KingGuarantee10.ProductIdentifier"; }
        public static class KingGuarantee100 { public const string ProductIdentifier = "Purchase.KingGuarantee100.ProductIdentifier"; }
        public static class KingGuarantee30 { public const string ProductIdentifier = "Purchase.KingGuarantee30.ProductIdentifier"; }
        public static class KingGuarantee5 { public const string ProductIdentifier = "Purchase.KingGuarantee5.ProductIdentifier"; }
        public static class KingGuarantee50 { public const string ProductIdentifier = "Purchase.KingGuarantee50.ProductIdentifier"; }
        public static class KingGuarantee80 { public const string ProductIdentifier = "Purchase.KingGuarantee80.ProductIdentifier"; }
        /// <summary>
        /// Kingdom classes exist for 1, 2, 3 and 6 only; there is no Kingdom4 or Kingdom5 key.
        /// </summary>
        public static class Kingdom1 { public const string ProductIdentifier = "Purchase.Kingdom1.ProductIdentifier"; }
        public static class Kingdom2 { public const string ProductIdentifier = "Purchase.Kingdom2.ProductIdentifier"; }
        public static class Kingdom3 { public const string ProductIdentifier = "Purchase.Kingdom3.ProductIdentifier"; }
        public static class Kingdom6 { public const string ProductIdentifier = "Purchase.Kingdom6.ProductIdentifier"; }
        public static class OrderGuarantee130 { public const string ProductIdentifier = "Purchase.OrderGuarantee130.ProductIdentifier"; }
        public static class OrderGuarantee1400 { public const string ProductIdentifier = "Purchase.OrderGuarantee1400.ProductIdentifier"; }
        public static class OrderGuarantee15 { public const string ProductIdentifier = "Purchase.OrderGuarantee15.ProductIdentifier"; }
        public static class OrderGuarantee2800 { public const string ProductIdentifier = "Purchase.OrderGuarantee2800.ProductIdentifier"; }
        public static class OrderGuarantee40 { public const string ProductIdentifier = "Purchase.OrderGuarantee40.ProductIdentifier"; }
        public static class OrderGuarantee400 { public const string ProductIdentifier = "Purchase.OrderGuarantee400.ProductIdentifier"; }
        /// <summary>
        /// StarterPackage classes run from 1 to 4 without gaps.
        /// </summary>
        public static class StarterPackage1 { public const string ProductIdentifier = "Purchase.StarterPackage1.ProductIdentifier"; }
        public static class StarterPackage2 { public const string ProductIdentifier = "Purchase.StarterPackage2.ProductIdentifier"; }
        public static class StarterPackage3 { public const string ProductIdentifier = "Purchase.StarterPackage3.ProductIdentifier"; }
        public static class StarterPackage4 { public const string ProductIdentifier = "Purchase.StarterPackage4.ProductIdentifier"; }
    }
    /// <summary>
    /// The iPhone group name keeps its lower-case first letter in the value, iPhone.ANALYTICS, so a
    /// case-sensitive comparison with IPhone.ANALYTICS fails.
    /// </summary>
    public static class iPhone { public const string ANALYTICS = "iPhone.ANALYTICS"; }
}
