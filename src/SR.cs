// hidden string table: every member returns its own name as an opaque key (a format: followed by the items the code fills)
public static class SR
{
    /// <summary>
    /// Each value equals its name. The numbers are only part of the text, so constants are matched
    /// by exact string, and no code here steps through them in order.
    /// </summary>
    public const string STR_00001 = "STR_00001";
    public const string STR_00002 = "STR_00002";
    public const string STR_00003 = "STR_00003";
    public const string STR_00004 = "STR_00004";
    public const string STR_00005 = "STR_00005";
    public const string STR_00006 = "STR_00006";
    public const string STR_00007 = "STR_00007";
    public const string STR_00008 = "STR_00008";
    public const string STR_00009 = "STR_00009";
    public const string STR_00010 = "STR_00010";
    public const string STR_00011 = "STR_00011";
    public const string STR_00013 = "STR_00013";
    public const string STR_00014 = "STR_00014";
    public const string STR_00016 = "STR_00016";
    /// <summary>
    /// This is the only entry with a format item: string.Format(STR_00017, 42) gives "STR_0001742",
    /// and calling it with no argument throws a FormatException.
    /// </summary>
    public const string STR_00017 = "STR_00017{0}";
    /// <summary>
    /// From here on the values have no format items again, so any extra arguments are ignored.
    /// </summary>
    public const string STR_00018 = "STR_00018";
    public const string STR_00019 = "STR_00019";
    public const string STR_00020 = "STR_00020";
    public const string STR_00021 = "STR_00021";
    public const string STR_00022 = "STR_00022";
    public const string STR_00023 = "STR_00023";
    public const string STR_00024 = "STR_00024";
    public const string STR_00025 = "STR_00025";
    public const string STR_00026 = "STR_00026";
    public const string STR_00027 = "STR_00027";
    public const string STR_00028 = "STR_00028";
    public const string STR_00029 = "STR_00029";
    public const string STR_00030 = "STR_00030";
    public const string STR_00031 = "STR_00031";
    public const string STR_00032 = "STR_00032";
    public const string STR_00033 = "STR_00033";
    public const string STR_00034 = "STR_00034";
}
