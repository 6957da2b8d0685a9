// constant holder
namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Each value equals its name, so a key must be spelled exactly as written here.
    /// ASSET_PRODUCTION and ASSET_PRODUCTXTS are two distinct keys even though they look alike.
    /// </summary>
    public static class TileObjectActionIdSettings
    {
        public const string ACTION_OPEN = "ACTION_OPEN";
        public const string ASSET_PRODUCTION = "ASSET_PRODUCTION";
        public const string ASSET_PRODUCTXTS = "ASSET_PRODUCTXTS";
        public const string I18N_MESSAGE = "I18N_MESSAGE";
        public const string I18N_TITLE = "I18N_TITLE";
        public const string ID_DECONSTRUCT = "ID_DECONSTRUCT";
        public const string ID_PRODUCING = "ID_PRODUCING";
        public const string ID_PRODUCTION = "ID_PRODUCTION";
        public const string ID_REPAIR = "ID_REPAIR";
    }
}
