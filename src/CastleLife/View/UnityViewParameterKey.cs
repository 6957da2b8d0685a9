// constant holder
namespace CastleLife.View
{
    public static class UnityViewParameterKey
    {
        /// <summary>
        /// The key string that is used is the value, which differs from the constant's name.
        /// </summary>
        public const string ItemTileFilter = "selectedInventoryId";
    }
}
