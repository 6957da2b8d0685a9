// constant holder
public static class Resource
{
    /// <summary>
    /// Every value equals its name, and only UI_NAME_GRID_ITEM_FORMAT has a format item.
    /// </summary>
    public const string I18N_BOARD_NEWS_MIX = "I18N_BOARD_NEWS_MIX";
    public const string I18N_CONTACT_UNBAN_NAME = "I18N_CONTACT_UNBAN_NAME";
    public const string I18N_ICON = "I18N_ICON";
    public const string I18N_MY_PONY_TERM = "I18N_MY_PONY_TERM";
    /// <summary>
    /// Each _ICON key is a separate string from its base key; nothing here derives one from the
    /// other.
    /// </summary>
    public const string I18N_MY_PONY_TERM_ICON = "I18N_MY_PONY_TERM_ICON";
    public const string I18N_MY_PONY_TITLE = "I18N_MY_PONY_TITLE";
    public const string I18N_MY_PONY_TITLE_ICON = "I18N_MY_PONY_TITLE_ICON";
    public const string I18N_PONY_EXIT_FEE = "I18N_PONY_EXIT_FEE";
    public const string I18N_PONY_EXIT_FEE_ICON = "I18N_PONY_EXIT_FEE_ICON";
    public const string I18N_PONY_NAME_3 = "I18N_PONY_NAME_3";
    /// <summary>
    /// Five numbered keys with no format item. The number is fixed text, so choosing one by index
    /// has to happen in the calling code.
    /// </summary>
    public const string I18N_PONYLAND_BUSINESS_HOUR_1 = "I18N_PONYLAND_BUSINESS_HOUR_1";
    public const string I18N_PONYLAND_BUSINESS_HOUR_2 = "I18N_PONYLAND_BUSINESS_HOUR_2";
    public const string I18N_PONYLAND_BUSINESS_HOUR_3 = "I18N_PONYLAND_BUSINESS_HOUR_3";
    public const string I18N_PONYLAND_BUSINESS_HOUR_4 = "I18N_PONYLAND_BUSINESS_HOUR_4";
    public const string I18N_PONYLAND_BUSINESS_HOUR_5 = "I18N_PONYLAND_BUSINESS_HOUR_5";
    public const string I18N_PRICE = "I18N_PRICE";
    public const string I18N_SHOP = "I18N_SHOP";
    public const string THUMBNAIL_ID = "THUMBNAIL_ID";
    public const string UI_NAME_CATEGORY_GRID = "UI_NAME_CATEGORY_GRID";
    /// <summary>
    /// string.Format(UI_NAME_GRID_ITEM_FORMAT, 3) gives "UI_NAME_GRID_ITEM_FORMAT_3".
    /// </summary>
    public const string UI_NAME_GRID_ITEM_FORMAT = "UI_NAME_GRID_ITEM_FORMAT_{0}";
    public const string UI_NAME_THUMBNAIL = "UI_NAME_THUMBNAIL";
}
