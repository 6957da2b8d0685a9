// constant holder
namespace Life.Model
{
    public static class FrameworkTexts
    {
        /// <summary>
        /// Each value repeats its field name; const values are compiled into callers.
        /// </summary>
        public const string CreateItemNegativeAmount = "CreateItemNegativeAmount";
        public const string RemoveItemNegativeAmount = "RemoveItemNegativeAmount";
    }
}
