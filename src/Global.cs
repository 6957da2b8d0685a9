// hidden string table: every member returns its own name as an opaque key
public static class Global
{
    public const string kDefaultLocale = "kDefaultLocale";
}
