// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// String keys grouped under one class; each value repeats its constant's name, so the
    /// constant's name shows exactly which key string is used.
    /// </summary>
    public static class UnityConstants
    {
        public const string CachedKey_Icon_End = "CachedKey_Icon_End";
        public const string CachedKey_Icon_Offer = "CachedKey_Icon_Offer";
        public const string CachedKey_Icon_Tileobject = "CachedKey_Icon_Tileobject";
        public const string Exception_QuestItemIsNull = "Exception_QuestItemIsNull";
        /// <summary>
        /// Unlike the others, this value holds one {0} placeholder, so it is a composite format
        /// string for string.Format rather than a plain key.
        /// </summary>
        public const string GameObject_Child_Format_D = "GameObject_Child_Format_D_{0}";
        public const string OfferCategory_Tuto = "OfferCategory_Tuto";
        public const string QuestItem = "QuestItem";
        public const string Task = "Task";
        public const string TextTag_Amount = "TextTag_Amount";
        public const string TextTag_AmountWithFee = "TextTag_AmountWithFee";
        public const string TextTag_Currency = "TextTag_Currency";
        public const string TextTag_Description = "TextTag_Description";
        public const string TextTag_MaxAmount = "TextTag_MaxAmount";
        public const string TextTag_SpriteAmount = "TextTag_SpriteAmount";
    }
}
