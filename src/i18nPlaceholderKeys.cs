// constant holder
public static class i18nPlaceholderKeys
{
    /// <summary>
    /// Lower-camel keys whose values equal their names; case matters when they are matched as
    /// strings.
    /// </summary>
    public const string exchangeFee = "exchangeFee";
    public const string iconAsset = "iconAsset";
    public const string shapeLabel = "shapeLabel";
    public const string totalFee = "totalFee";
    public const string totalLabel = "totalLabel";
    public const string totalStock = "totalStock";
}
