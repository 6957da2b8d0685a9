// hidden string table: every member returns its own name as an opaque key
public static class tr
{
    public const string ARGUMENT_COMPOSITE = "ARGUMENT_COMPOSITE";
    public const string REQUEST_RESOURCE = "REQUEST_RESOURCE";
}
