// constant holder
namespace Life.Model
{
    /// <summary>
    /// Groups string keys into three nested classes, and every value equals its own name. Code that
    /// uses the constant and code that uses the literal text therefore get the same key. Because
    /// the values are const, they are copied into each caller at compile time, so editing one means
    /// rebuilding the callers.
    /// </summary>
    public static class UnityTypes
    {
        public static class Amounts
        {
            public const string ActionableAmount = "ActionableAmount";
            public const string BuyableAmount = "BuyableAmount";
            public const string EntryActionAmount = "EntryActionAmount";
            public const string HarvestableRewardAmount = "HarvestableRewardAmount";
        }
        public static class Keys
        {
            public const string ActionDuration = "ActionDuration";
            public const string ActionRealDurationInSeconds = "ActionRealDurationInSeconds";
            public const string BuyRealDurationInSeconds = "BuyRealDurationInSeconds";
            public const string CapacityImage = "CapacityImage";
            public const string Duration = "Duration";
            public const string EnoughImage = "EnoughImage";
            public const string HarvestableRealDurationInSeconds = "HarvestableRealDurationInSeconds";
            public const string HarvestDuration = "HarvestDuration";
            public const string HarvestRealDurationInSeconds = "HarvestRealDurationInSeconds";
            public const string HavestableDuration = "HavestableDuration";
            public const string Image = "Image";
            /// <summary>
            /// This is a format for string.Format, whose argument fills {0}; an id of 7 gives
            /// "ItemNameFormat_7".
            /// </summary>
            public const string ItemNameFormat = "ItemNameFormat_{0}";
            public const string PlaceId = "PlaceId";
            public const string Quantity = "Quantity";
            public const string ResourceImage = "ResourceImage";
        }
        public static class Suffixes
        {
            public const string AmountSuffix = "AmountSuffix";
            public const string IconString = "IconString";
            /// <summary>
            /// Holds the same text as Keys.Image, so the two constants compare equal and either can
            /// be used without any change in behaviour.
            /// </summary>
            public const string Image = "Image";
        }
    }
}
