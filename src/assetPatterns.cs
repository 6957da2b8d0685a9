// constant holder
public static class assetPatterns
{
    /// <summary>
    /// string.Format with 9 gives "ICON_MOCKUP_RELATIVE_9", and ICON_TILE_OBJECT_MOCKUP_RELATIVE
    /// fills its {0} the same way.
    /// </summary>
    public const string ICON_MOCKUP_RELATIVE = "ICON_MOCKUP_RELATIVE_{0}";
    public const string ICON_TILE_OBJECT_MOCKUP_RELATIVE = "ICON_TILE_OBJECT_MOCKUP_RELATIVE_{0}";
}
