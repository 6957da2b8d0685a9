// constant holder
namespace CastleLife.View
{
    public static class I18nPlaceholderName
    {
        public const string level_number = "level_number";
        public const string loading = "loading";
        public const string profile_username = "profile_username";
        public const string staff_quantity = "staff_quantity";
        /// <summary>
        /// The @ prefix lets the C# keyword string serve as the member name; the value is the plain
        /// word string.
        /// </summary>
        public const string @string = "string";
    }
}
