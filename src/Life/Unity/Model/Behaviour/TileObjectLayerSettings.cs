// constant holder
namespace Life.Unity.Model.Behaviour
{
    public static class TileObjectLayerSettings
    {
        /// <summary>
        /// The value equals its name and is inlined into callers at compile time.
        /// </summary>
        public const string TILEOBJECT_PRODUCING_EFFECT = "TILEOBJECT_PRODUCING_EFFECT";
    }
}
