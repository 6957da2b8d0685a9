// constant holder
namespace Life.Unity.Constants
{
    public static class NativeConstants
    {
        /// <summary>
        /// Every entry except the last is a const string equal to its name.
        /// </summary>
        public static class Global
        {
            public const string CHECK_EXCEPTION_SAFEGUARD = "CHECK_EXCEPTION_SAFEGUARD";
            public const string PROMPT_CHARGE_DEFICIENCIES_VIEW_MESSAGE = "PROMPT_CHARGE_DEFICIENCIES_VIEW_MESSAGE";
            public const string PROMPT_CHARGE_DEFICIENCIES_VIEW_TITLE_MESSAGE = "PROMPT_CHARGE_DEFICIENCIES_VIEW_TITLE_MESSAGE";
            public const string PROMPT_OPEN_HANDLER_CURRENCY_INFO = "PROMPT_OPEN_HANDLER_CURRENCY_INFO";
            /// <summary>
            /// Unlike its siblings, this field is static readonly and is filled by a call when
            /// Global is initialized. It is therefore not a compile-time constant and cannot be a
            /// switch case label or an attribute argument. Reading only the const fields never runs
            /// that initializer, because their values are inlined.
            /// </summary>
            public static readonly string VIEW_CUSTOM_DATA_OBJECT = global::za.bhw.Hp();
        }
        /// <summary>
        /// Plain const strings, each equal to its own name.
        /// </summary>
        public static class P31
        {
            public const string GAMEOBJECT_NAME_AMBASSADOR_RUNNING = "GAMEOBJECT_NAME_AMBASSADOR_RUNNING";
            public const string GAMEOBJECT_NAME_VIEW_TRADING_POST = "GAMEOBJECT_NAME_VIEW_TRADING_POST";
            public const string NETWORK_ASSET_FILE_AMBASSADOR = "NETWORK_ASSET_FILE_AMBASSADOR";
            public const string SPRITETRADINGPOST_VIEW_ACCEPT = "SPRITETRADINGPOST_VIEW_ACCEPT";
            public const string SPRITETRADINGPOST_VIEW_BOOST = "SPRITETRADINGPOST_VIEW_BOOST";
            public const string SPRITETRADINGPOST_VIEW_CANCEL = "SPRITETRADINGPOST_VIEW_CANCEL";
            public const string SPRITETRADINGPOST_VIEW_HELP = "SPRITETRADINGPOST_VIEW_HELP";
            public const string SPRITETRADINGPOST_VIEW_PROMPT_HOLD = "SPRITETRADINGPOST_VIEW_PROMPT_HOLD";
            public const string SPRITETRADINGPOST_VIEW_SELECT = "SPRITETRADINGPOST_VIEW_SELECT";
        }
    }
}
