// constant holder
public static class CustomDataTags
{
    public const string PARENT = "PARENT";
    public const string UNITY_FACADE = "UNITY_FACADE";
}
