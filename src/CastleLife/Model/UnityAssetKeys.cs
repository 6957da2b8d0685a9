// constant holder
namespace CastleLife.Model
{
    /// <summary>
    /// Story and TemplatePrefix are plain strings equal to their member names.
    /// </summary>
    public static class UnityAssetKeys
    {
        public const string Story = "Story";
        public const string TemplatePrefix = "TemplatePrefix";
    }
}
