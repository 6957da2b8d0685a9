// constant holder
public static class ResourceField
{
    public const string NAME = "NAME";
}
