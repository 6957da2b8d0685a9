// hidden string table: every member returns its own name as an opaque key (a format: followed by the items the code fills)
namespace DmgTranslation
{
    /// <summary>
    /// Each method returns a constant string that begins with the method's own name; some add
    /// composite format items for string.Format.
    /// </summary>
    public static class bhw
    {
        public static string ACo() { return "ACo"; }
        public static string Acc() { return "Acc"; }
        public static string DA() { return "DA"; }
        public static string DB() { return "DB"; }
        public static string DC() { return "DC"; }
        /// <summary>
        /// Two format items, {0} and {1}: formatting it with fewer than two arguments throws
        /// FormatException.
        /// </summary>
        public static string DD() { return "DD{0}{1}"; }
        public static string DE() { return "DE"; }
        public static string DF() { return "DF"; }
        public static string DG() { return "DG"; }
        public static string DH() { return "DH"; }
        public static string Da() { return "Da"; }
        public static string Db() { return "Db"; }
        public static string Dc() { return "Dc"; }
        /// <summary>
        /// One format item, filled by one argument.
        /// </summary>
        public static string Dd() { return "Dd{0}"; }
        public static string De() { return "De{0}{1}"; }
        public static string Df() { return "Df"; }
        public static string Dg() { return "Dg"; }
        public static string Q() { return "Q"; }
        /// <summary>
        /// One format item; cX and cx, like cY and cy, are distinct members because C# names are
        /// case sensitive.
        /// </summary>
        public static string cX() { return "cX{0}"; }
        public static string cY() { return "cY{0}"; }
        public static string cZ() { return "cZ"; }
        public static string cx() { return "cx{0}"; }
        public static string cy() { return "cy"; }
        public static string cz() { return "cz"; }
    }
}
