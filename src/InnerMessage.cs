// hidden string table: every member returns its own name as an opaque key
public static class InnerMessage
{
    public const string MSG007 = "MSG007";
    public const string MSG008 = "MSG008";
    public const string MSG009 = "MSG009";
    public const string MSG010 = "MSG010";
    public const string MSG013 = "MSG013";
    public const string MSG014 = "MSG014";
    public const string MSG015 = "MSG015";
    public const string MSG016 = "MSG016";
    public const string MSG017 = "MSG017";
    public const string MSG018 = "MSG018";
    public const string MSG019 = "MSG019";
}
