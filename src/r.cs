// hidden string table: every member returns its own name as an opaque key
public static class r
{
    public const string ANDROID_ROOT = "ANDROID_ROOT";
    public const string ANDROID_SUB = "ANDROID_SUB";
    public const string BACKSLASH = "BACKSLASH";
    public const string COLON_ = "COLON_";
    public const string HG_PAK = "HG_PAK";
    public const string SLASH = "SLASH";
    public const string SLASH_ = "SLASH_";
    public const string STREAMING_SUB = "STREAMING_SUB";
    public const string _h1 = "_h1";
    public const string apk = "apk";
    public const string file_PATH = "file_PATH";
}
