// constant holder
namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// The values equal their names and are case-sensitive keys that are compared exactly as
    /// written; none of them takes a format argument.
    /// </summary>
    public static class TileObjectTagSettings
    {
        public const string HARVEST_READY_TAG = "HARVEST_READY_TAG";
        public const string SPRITE_ALIGMENT = "SPRITE_ALIGMENT";
        public const string SPRITE_CONSERVED = "SPRITE_CONSERVED";
        public const string SPRITE_PRODUCING = "SPRITE_PRODUCING";
        public const string SPRITE_WORKINGCOG = "SPRITE_WORKINGCOG";
    }
}
