// constant holder
namespace Life.Model.CustomData
{
    public static class CustomData
    {
        /// <summary>
        /// Each value equals its field name, so these two strings always differ.
        /// </summary>
        public const string MC_KEY_MATERIAL_TARGET_ITEM = "MC_KEY_MATERIAL_TARGET_ITEM";
        public const string MC_KEY_MATERIAL_TARGET_VIEW = "MC_KEY_MATERIAL_TARGET_VIEW";
    }
}
