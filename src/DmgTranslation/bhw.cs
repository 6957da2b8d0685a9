// hidden string table: every member returns its own name as an opaque key
namespace DmgTranslation;

public static class bhw
{
    public static string ACo() { return "ACo"; }
    public static string Acc() { return "Acc"; }
    public static string DA() { return "DA"; }
    public static string DB() { return "DB"; }
    public static string DC() { return "DC"; }
    public static string DD() { return "DD"; }
    public static string DE() { return "DE"; }
    public static string DF() { return "DF"; }
    public static string DG() { return "DG"; }
    public static string DH() { return "DH"; }
    public static string Da() { return "Da"; }
    public static string Db() { return "Db"; }
    public static string Dc() { return "Dc"; }
    public static string Dd() { return "Dd"; }
    public static string De() { return "De"; }
    public static string Df() { return "Df"; }
    public static string Dg() { return "Dg"; }
    public static string Q() { return "Q"; }
    public static string cX() { return "cX"; }
    public static string cY() { return "cY"; }
    public static string cZ() { return "cZ"; }
    public static string cx() { return "cx"; }
    public static string cy() { return "cy"; }
    public static string cz() { return "cz"; }
}
