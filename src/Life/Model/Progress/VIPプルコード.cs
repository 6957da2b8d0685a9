// hidden string table: every member returns its own name as an opaque key
namespace Life.Model.Progress
{
    public static class VIPプルコード
    {
        public static class VIPPURO
        {
            public static string BB() { return "BB"; }
            public static string Ba() { return "Ba"; }
        }
    }
}
