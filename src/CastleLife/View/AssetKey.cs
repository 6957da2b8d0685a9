// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// PromptSimple is the only asset key, equal to its name.
    /// </summary>
    public static class AssetKey
    {
        public const string PromptSimple = "PromptSimple";
    }
}
