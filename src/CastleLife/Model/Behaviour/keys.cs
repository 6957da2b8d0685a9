// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// The lowercase nested classes spell a dotted path, but each value is only the last segment:
    /// keys.data.offer.dialog.small is the string small, not data.offer.dialog.small. Because of
    /// this, paths that end in the same word give the same value, so a value alone does not say
    /// which path it came from.
    /// </summary>
    public static class keys
    {
        public static class citizen
        {
            public static class behaviour
            {
                public const string disappear = "disappear";
                public const string offer = "offer";
            }
        }
        public static class data
        {
            public static class offer
            {
                public static class dialog
                {
                    public const string cancel = "cancel";
                    public const string custom = "custom";
                    public const string large = "large";
                    public const string medium = "medium";
                    public const string small = "small";
                }
            }
        }
        public static class fields
        {
            /// <summary>
            /// The offerIcons slots are named by ordinal word, first to fourth, but appear in
            /// alphabetical order rather than slot order.
            /// </summary>
            public static class offerIcons
            {
                public const string first = "first";
                public const string fourth = "fourth";
                public const string second = "second";
                public const string third = "third";
            }
        }
        public static class prompts
        {
            public const string offerTask = "offerTask";
        }
        public static class stockType
        {
            public const string resource = "resource";
        }
    }
}
