// hidden string table: every member returns its own name as an opaque key
namespace jdjfk
{
    public static class shhps
    {
        public static string BAB() { return "BAB"; }
        public static string BAo() { return "BAo"; }
        public static string Bi() { return "Bi"; }
        public static string BoK() { return "BoK"; }
        public static string BoQ() { return "BoQ"; }
        public static string BvW() { return "BvW"; }
        public static string KTs() { return "KTs"; }
        public static string VyE() { return "VyE"; }
        public static string yc() { return "yc"; }
    }
}
