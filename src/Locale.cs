// hidden string table: every member returns its own name as an opaque key (a format: followed by the items the code fills)
public static class Locale
{
    // A key the code uses as a format answers its own name followed by the format items the code fills.
    public static string Get(string key) { string format; return Formats.TryGetValue(key, out format) ? format : key; }
    /// <summary>
    /// Only the keys listed here differ from their own text. For example,
    /// Get("PLY_SocialInviteBody") returns "PLY_SocialInviteBody{0}{1}{2}", which string.Format
    /// with "a", "b", "c" turns into "PLY_SocialInviteBodyabc", while an unlisted key comes back
    /// unchanged. Lookup uses the default ordinal, case-sensitive comparer, and a null key makes
    /// TryGetValue throw ArgumentNullException. Passing fewer arguments than format items, such as
    /// three for PLY_TransactionItemBody, makes string.Format throw a FormatException.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<string, string> Formats = new System.Collections.Generic.Dictionary<string, string>
    {
        { "PLY_Secure_Setting", "PLY_Secure_Setting{0}{1}" },
        { "PLY_SocialInviteBody", "PLY_SocialInviteBody{0}{1}{2}" },
        { "PLY_SocialPublishBody", "PLY_SocialPublishBody{0}{1}{2}" },
        { "PLY_TransactionItemBody", "PLY_TransactionItemBody{0}{1}{2}{3}" },
    };
    /// <summary>
    /// None of these keys has an entry in Formats, so Locale.Get returns each one unchanged, and
    /// string.Format on them ignores any arguments.
    /// </summary>
    public const string PLAYFIELD_BUILDINGOFFERITEM_IS_NULL = "PLAYFIELD_BUILDINGOFFERITEM_IS_NULL";
    public const string PLAYFIELD_BUILDINGOFFERITEM_WRONG_DEFINTION = "PLAYFIELD_BUILDINGOFFERITEM_WRONG_DEFINTION";
    public const string PLAYFIELD_BUILDINGOFFERITEM_WRONG_FAMILY = "PLAYFIELD_BUILDINGOFFERITEM_WRONG_FAMILY";
    public const string PLAYFIELD_BUILDINGSITE_FOLDER_NAME = "PLAYFIELD_BUILDINGSITE_FOLDER_NAME";
    public const string PLAYFIELD_DEFAULT_MANBUILDING_NAME = "PLAYFIELD_DEFAULT_MANBUILDING_NAME";
    public const string PLAYFIELD_EDITABLE_MAINBUILDING_DEFINITION_NAME = "PLAYFIELD_EDITABLE_MAINBUILDING_DEFINITION_NAME";
    public const string PLAYFIELD_HARVESTBUILDINGITEM_IS_NULL = "PLAYFIELD_HARVESTBUILDINGITEM_IS_NULL";
    public const string PLAYFIELD_PLAYFIELDITEM_IS_NULL = "PLAYFIELD_PLAYFIELDITEM_IS_NULL";
    public const string PLAYFIELD_TILEOBJECTITEM_IS_NO_TILEOBJECT = "PLAYFIELD_TILEOBJECTITEM_IS_NO_TILEOBJECT";
    public const string PLAYFIELD_TILEOBJECTITEM_IS_NULL = "PLAYFIELD_TILEOBJECTITEM_IS_NULL";
    public const string PLAYFIELD_TILEOBJECT_IS_NOT_PLACEABLE = "PLAYFIELD_TILEOBJECT_IS_NOT_PLACEABLE";
    public const string PLAYFIELD_TILEOBJECT_REPLACEOFFER_LOWER_POSITIONVALUE_ONLY = "PLAYFIELD_TILEOBJECT_REPLACEOFFER_LOWER_POSITIONVALUE_ONLY";
    public const string PLAYFIELD_WIDGETITEM_IS_NULL = "PLAYFIELD_WIDGETITEM_IS_NULL";
    public const string PLAYFIELD_WIDGET_OFFER_HAS_WRONG_FAMILY = "PLAYFIELD_WIDGET_OFFER_HAS_WRONG_FAMILY";
    public const string PLAYFIELD_WIDGET_REMOVE_HAS_WRONG_FAMILY = "PLAYFIELD_WIDGET_REMOVE_HAS_WRONG_FAMILY";
}
