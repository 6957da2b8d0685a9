// hidden string table: every member returns its own name as an opaque key
public static class InnerError
{
    public const string INT001 = "INT001";
    public const string INT002 = "INT002";
    public const string INT003 = "INT003";
    public const string INT004 = "INT004";
    public const string INT007 = "INT007";
    public const string INT009 = "INT009";
    public const string INT014 = "INT014";
    public const string INT042 = "INT042";
    public const string INT043 = "INT043";
}
