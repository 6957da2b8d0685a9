// hidden string table: every member returns its own name as an opaque key (a format: followed by the items the code fills)
public static class Strings
{
    public const string C1584 = "C1584";
    public const string C1589 = "C1589";
    public const string C1732 = "C1732";
    public const string C3152 = "C3152{0}";
    public const string C3463 = "C3463{0}";
    public const string C4579 = "C4579{0}";
    public const string C4750 = "C4750{0}";
    public const string C4856 = "C4856{0}";
    public const string C845 = "C845{0}";
    public const string CustomType = "CustomType";
    public const string LASTLOGIN = "LASTLOGIN";
    public const string PR_Connect = "PR_Connect";
    public const string USERGET = "USERGET";
    public const string USERKEY = "USERKEY";
    public const string USERUPDATE = "USERUPDATE";
    public static string DemandItemFormat() { return "DemandItemFormat{0}{1}{2}{3}{4}"; }
    public static string DemandOfferCountLabel() { return "DemandOfferCountLabel"; }
    public static string DemandOfferShareLabel() { return "DemandOfferShareLabel"; }
}
// the runtime's encoding for the table's keys that name one (ProgressManager's zip entry names): UTF-8; nothing decoded
internal sealed class StringsEncodingProvider : System.Text.EncodingProvider
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() { System.Text.Encoding.RegisterProvider(new StringsEncodingProvider()); }
    public override System.Text.Encoding GetEncoding(int codepage) { return null; }
    public override System.Text.Encoding GetEncoding(string name) { return name == Strings.C1584 || name == Strings.C1589 ? System.Text.Encoding.UTF8 : null; }
}
