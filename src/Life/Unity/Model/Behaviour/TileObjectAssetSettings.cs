// constant holder
namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Both values equal their names and are compile-time constants.
    /// </summary>
    public static class TileObjectAssetSettings
    {
        public const string ASSET_THREAD = "ASSET_THREAD";
        public const string ASSET_WORKBENCH = "ASSET_WORKBENCH";
    }
}
